using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ObroLor.Backoffice.Data.Repository
{
    /// <summary>
    /// Interface para comunicação com a tabela de Tipo de agentes
    /// </summary>
    public class AgenteTipoRepository : RepositorioBase, IAgenteTipoRepository
    {
        /// <summary>
        /// Inclui um novo tipo de agente no banco de dados
        /// </summary>
        /// <param name="agenteTipo">Dados do tipo de agente que será incluído</param>
        public void Incluir(AgenteTipos agenteTipo)
        {
            // Opened here and always closed and disposed in finally.
            IDbConnection conn = ObterConexao();
            try
            {
                IDbTransaction transacao = conn.BeginTransaction();

                // The MAX + 1 id is read on another connection, while the table lock held until the
                // commit keeps a concurrent insert from reading the same MAX. The id is also written
                // back onto the argument before the insert runs.
                SqlMapper.Execute(conn, "LOCK TABLE RECPOS_AGENTETIPO IN EXCLUSIVE MODE", null, transacao);
                agenteTipo.AgenteTipo_Id = ObterProximoId();

                // Oracle binds by name here, so :agenteTipo_Id, :nome and :situacao resolve to the
                // AgenteTipo_Id, Nome and Situacao properties. Dapper matches them without regard
                // to case.
                SqlMapper.Execute(conn, "INSERT INTO RECPOS_AGENTETIPO " +
                    "(AGENTETIPO_ID, NOME, SITUACAO) " +
                    "VALUES " +
                    "(:agenteTipo_Id, :nome, :situacao)",
                    new
                    {
                        agenteTipo.AgenteTipo_Id,
                        agenteTipo.Nome,
                        agenteTipo.Situacao
                    }, transacao);
                transacao.Commit();
            }
            catch (System.Exception ex)
            {
                // Rethrows with the message only, so the stack and inner exception are lost.
                throw new System.Exception(ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Atualiza os dados de um tipo de agente no banco de dados
        /// </summary>
        /// <param name="agenteTipo">Dados com os valores atualizados que serão incluídos no repositório</param>
        public void Alterar(AgenteTipos agenteTipo)
        {
            // Opened here and always closed and disposed in finally.
            IDbConnection conn = ObterConexao();
            try
            {
                // Both NOME and SITUACAO are always overwritten. If no row matches the id, nothing
                // changes and no error is raised.
                SqlMapper.Execute(conn, "UPDATE RECPOS_AGENTETIPO SET " +
                    "NOME = :nome, SITUACAO = :situacao WHERE AGENTETIPO_ID = :agenteTipo_Id",
                    new
                    {
                        agenteTipo.Nome,
                        agenteTipo.Situacao,
                        agenteTipo.AgenteTipo_Id
                    });
            }
            catch (System.Exception ex)
            {
                // Rethrows with the message only.
                throw new System.Exception(ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Exclui um tipo de agente do banco de dados
        /// </summary>
        /// <param name="agenteTipo">Dados do tipo de agente que será excluído do repositório</param>
        public void Excluir(AgenteTipos agenteTipo)
        {
            // Opened here and always closed and disposed in finally.
            IDbConnection conn = ObterConexao();
            try
            {
                // If no row matches, nothing is deleted and no error is raised.
                SqlMapper.Execute(conn, "DELETE FROM RECPOS_AGENTETIPO WHERE AGENTETIPO_ID = :agenteTipo_Id",
                    new { agenteTipo.AgenteTipo_Id });
            }
            catch (System.Exception ex)
            {
                // Rethrows with the message only.
                throw new System.Exception(ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Obtém todos os tipos de agente que estão cadastrados na base de dados
        /// </summary>
        public IEnumerable<AgenteTipos> Obter()
        {
            // Opened here and always closed and disposed in finally.
            IDbConnection conn = ObterConexao();
            try
            {
                string sql = "SELECT AGENTETIPO_ID, NOME, SITUACAO " +
                             "FROM RECPOS_AGENTETIPO " +
                             "ORDER BY AGENTETIPO_ID";

                // The result is returned after the connection is closed in finally, so it is
                // usable only if the query has already buffered its rows.
                return SqlMapper.Query<AgenteTipos>(conn, sql);
            }
            catch (System.Exception ex)
            {
                // Rethrows with the message only.
                throw new System.Exception(ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Obtém um tipo de agente pelo seu identificador
        /// </summary>
        /// <param name="id">Identificador do tipo de agente</param>
        public AgenteTipos Obter(int id)
        {
            // Opened here and always closed and disposed in finally.
            IDbConnection conn = ObterConexao();
            try
            {
                string sql = "SELECT AGENTETIPO_ID, NOME, SITUACAO " +
                         "FROM RECPOS_AGENTETIPO " +
                         "WHERE AGENTETIPO_ID = :agenteTipo_Id";

                var agentes = SqlMapper.Query<AgenteTipos>(conn, sql, new { agenteTipo_Id = id });

                // When there is no match the method returns null instead of throwing.
                if (agentes.Any())
                {
                    return agentes.First();
                }
                return null;
            }
            catch (System.Exception ex)
            {
                // Rethrows with the message only.
                throw new System.Exception(ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Obtém o próximo Id para o tipo de agente
        /// </summary>
        private decimal ObterProximoId()
        {
            // A separate connection from the caller's insert.
            IDbConnection conn = ObterConexao();
            try
            {
                // An empty table yields 0 + 1 = 1; otherwise the result is the current maximum
                // plus one.
                string sql = "SELECT COALESCE(MAX(AGENTETIPO_ID),0) + 1 as Proximo_Id FROM RECPOS_AGENTETIPO ";

                return SqlMapper.Query<Sequencia>(conn, sql).First().Proximo_Id;
            }
            catch (System.Exception ex)
            {
                // Rethrows with the message only.
                throw new System.Exception(ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

    }
}
