/*
 * Reads people from PESSOA joined with PESSOAFISICA and PESSOAJURIDICA and maps each row into
 * Pessoas: the name, the natureza code, an F or J letter, one CPFCNPJ column holding either
 * document, and the trade name. The three reads differ in how they choose the document and which
 * rows they keep. Each one opens its own connection, closes it in finally and rethrows failures as
 * System.Exception carrying only the message.
 */
using Dapper;
using ObroLor.Backoffice.Business.Enums;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ObroLor.Backoffice.Data.Repository
{
    /// <summary>
    /// Interface para comunicação com a tabela de Pessoa.
    /// </summary>
    public class PessoaRepository : RepositorioBase, IPessoaRepository
    {
        /// <summary>
        /// Obtém uma pessoa a partir do seu identificador.
        /// </summary>
        public Pessoas Obter(int id)
        {
            IDbConnection conn = ObterConexao();
            try
            {
                // Natureza 1 gives 'F' and the CPF; any other value gives 'J' and the CNPJ. Both
                // joins are LEFT, so a person with no matching detail row is still returned, with
                // CPFCNPJ null.
                string sql = "SELECT P.IDPESSOA, P.NOMEPESSOA AS NOMERSOCIAL, P.NATUREZA, CASE WHEN P.NATUREZA = 1 THEN 'F' ELSE 'J' END AS NATUREZADESC, " +
                             "CASE WHEN P.NATUREZA = 1 THEN F.CPF ELSE J.CNPJ END AS CPFCNPJ, J.NOMEFANTASIA FROM PESSOA P " +
                             "LEFT JOIN PESSOAJURIDICA J ON P.IDPESSOA = J.IDPESSOA LEFT JOIN PESSOAFISICA F ON P.IDPESSOA = F.IDPESSOA " +
                             "WHERE P.IDPESSOA = :idPessoa ORDER BY P.NOMEPESSOA ";

                var pessoas = SqlMapper.Query<Pessoas>(conn, sql, new { idPessoa = id });

                // No matching person gives null rather than an exception.
                if (pessoas.Any())
                {
                    return pessoas.First();
                }
                return null;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Obtém todas as pessoas que estão cadastradas no repositório.
        /// </summary>
        public IEnumerable<Pessoas> Obter()
        {
            IDbConnection conn = ObterConexao();
            try
            {
                // Unlike the lookup by id, the document is the CNPJ when one exists, otherwise the
                // CPF, whatever the natureza. Only natureza 1 with a CPF or natureza 2 with a CNPJ
                // is kept, and only people registered on or after a fixed cutoff date. For
                // example, a natureza 2 person with no PESSOAJURIDICA row is returned by
                // Obter(int) but not here.
                string sql = "SELECT P.IDPESSOA, P.NOMEPESSOA AS NOMERSOCIAL, P.NATUREZA, CASE WHEN P.NATUREZA = 1 THEN 'F' ELSE 'J' END AS NATUREZADESC, CASE WHEN J.CNPJ IS NOT NULL THEN J.CNPJ ELSE F.CPF END AS CPFCNPJ, J.NOMEFANTASIA FROM PESSOA P " +
                             "LEFT JOIN PESSOAFISICA F ON P.IDPESSOA = F.IDPESSOA LEFT JOIN PESSOAJURIDICA J ON P.IDPESSOA = J.IDPESSOA " +
                             "WHERE ((P.NATUREZA = 1 AND F.CPF IS NOT NULL) OR (P.NATUREZA = 2 AND J.CNPJ IS NOT NULL)) AND (P.DATAREGISTRO >= TO_DATE('01/06/2020', 'DD/MM/YYYY')) " +
                             "ORDER BY P.NOMEPESSOA ";

                return SqlMapper.Query<Pessoas>(conn, sql);
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Obtém uma lista de pessoas a partir da natureza informada no parâmetro.
        /// </summary>
        public IEnumerable<Pessoas> Obter(PessoaNatureza natureza)
        {
            IDbConnection conn = ObterConexao();
            try
            {
                string sql;
                // PessoaFisica selects natureza 1 through an INNER JOIN, and every other enum
                // value falls to the legal-entity query for natureza 2. Neither branch has the
                // registration-date filter used by Obter(). NOMEFANTASIA is always null for
                // individuals.
                if (natureza == PessoaNatureza.PessoaFisica)
                {
                    sql = "SELECT P.IDPESSOA, P.NOMEPESSOA AS NOMERSOCIAL, P.NATUREZA, 'F' AS NATUREZADESC, F.CPF AS CPFCNPJ, NULL AS NOMEFANTASIA " +
                               "FROM PESSOA P INNER JOIN PESSOAFISICA F ON P.IDPESSOA = F.IDPESSOA WHERE P.NATUREZA = 1 ORDER BY P.NOMEPESSOA ";
                }
                else
                {
                    sql = "SELECT P.IDPESSOA, P.NOMEPESSOA AS NOMERSOCIAL, P.NATUREZA, 'J' AS NATUREZADESC, J.CNPJ AS CPFCNPJ, J.NOMEFANTASIA " +
                               "FROM PESSOA P INNER JOIN PESSOAJURIDICA J ON P.IDPESSOA = J.IDPESSOA WHERE P.NATUREZA = 2 ORDER BY P.NOMEPESSOA ";
                }

                return SqlMapper.Query<Pessoas>(conn, sql);
            }
            catch (System.Exception ex)
            {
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
