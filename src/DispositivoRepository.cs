/*
 * Reads and writes device rows in the ATM table through Dapper over connections from
 * RepositorioBase.ObterConexao. Each public method opens its own connection and closes it in
 * finally, and rethrows any failure as a plain System.Exception. Incluir is the only method that
 * uses a transaction: it locks ATM, gets MAX(ATM_ID) + 1 from ObterProximoId on a second
 * connection, and inserts with that id. The three reads share one SELECT that joins the
 * municipality and the autonomous user, then copy each row into a new Dispositivos that also
 * carries description texts for the situation, device type and TEF integrator codes.
 */
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Business.Enums;
using ObroLor.Backoffice.Core.Extension;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ObroLor.Backoffice.Data.Repository
{
    /// <summary>
    /// Interface para comunicação com a tabela de Dispositivos.
    /// </summary>
    public class DispositivoRepository : RepositorioBase, IDispositivoRepository
    {
        /// <summary>
        /// Inclui um novo dispositivo no banco de dados.
        /// </summary>
        /// <param name="dispositivo">Dados do dispositivo que será incluído na base de dados.</param>
        public void Incluir(Dispositivos dispositivo)
        {
            // The connection comes back already open, and the finally block below closes it on
            // both the success path and the failure path.
            IDbConnection conn = ObterConexao();
            try
            {
                // The lock and the insert both run on this transaction, so the lock lasts until
                // Commit and no longer.
                IDbTransaction transacao = conn.BeginTransaction();

                // The table lock is held until the commit, so a concurrent insert waits here and
                // reads the MAX only after this row is committed. The lock still lets
                // ObterProximoId read on its own connection.
                SqlMapper.Execute(conn, "LOCK TABLE ATM IN EXCLUSIVE MODE", null, transacao);
                // The new id is stored on the caller's object before the insert runs. If the
                // insert then fails, the object keeps that id even though no row was written. For
                // example, with a highest ATM_ID of 41, the object gets 42.
                dispositivo.Dispositivo_Id = ObterProximoId();

                // Parameter names follow the entity properties, not the column names: Descricao
                // fills NOME, IdParceiro_Bil fills IDPARCEIRO, TelaSempreLigada fills
                // POSTELASEMPRELIGADA and ImpReciboCliente fills POSRECIBOCLIENTE. A new column
                // has to be added to the column list, the VALUES list and the anonymous object,
                // and also to Alterar and to the three SELECTs.
                SqlMapper.Execute(conn, "INSERT INTO ATM " +
                    "(ATM_ID, NOME, IDPAIS, UF, IDMUNICIPIO, LOGRADOURO, NUMERO, BAIRRO, COMPLEMENTO, CEP, LAT, LNG, SERIAL, " +
                    "IDPARCEIRO, IDUSUARIO, RECDIN, RECDEB, RECCRED, VALMINSANGRIA, SITUACAO, VALMAXSANGRIA, RECDINCEL, RECDEBCEL, RECCREDCEL, " +
                    "TIPODISP, INTEGRADORTEF, POSTELASEMPRELIGADA, POSRECIBOCLIENTE, USUARIOAUT_ID, RECPIX, TEMPO_SESSAO) " +
                    "VALUES " +
                    "(:Dispositivo_Id, :Descricao, :IdPais, :UF, :IdMunicipio, :Logradouro, :Numero, :Bairro, :Complemento, :CEP, :LAT, :LNG, :Serial, " +
                    ":IdParceiro_Bil, :IdUsuario_Bil, :RecDin, :RecDeb, :RecCred, :ValMinSangria, :Situacao, :ValMaxSangria, :RecDinCel, :RecDebCel, :RecCredCel, " +
                    ":TipoDisp, :IntegradorTEF, :TelaSempreLigada, :ImpReciboCliente, :UsuarioAutonomo_Id, :RecPix, :Tempo_Sessao)",
                    new
                    {
                        dispositivo.Dispositivo_Id,
                        dispositivo.Descricao,
                        dispositivo.IdPais,
                        dispositivo.UF,
                        dispositivo.IdMunicipio,
                        dispositivo.Logradouro,
                        dispositivo.Numero,
                        dispositivo.Bairro,
                        dispositivo.Complemento,
                        dispositivo.CEP,
                        dispositivo.LAT,
                        dispositivo.LNG,
                        dispositivo.Serial,
                        dispositivo.IdParceiro_Bil,
                        dispositivo.IdUsuario_Bil,
                        dispositivo.RecDin,
                        dispositivo.RecDeb,
                        dispositivo.RecCred,
                        dispositivo.ValMinSangria,
                        dispositivo.Situacao,
                        dispositivo.ValMaxSangria,
                        dispositivo.RecDinCel,
                        dispositivo.RecDebCel,
                        dispositivo.RecCredCel,
                        dispositivo.TipoDisp,
                        dispositivo.IntegradorTEF,
                        dispositivo.TelaSempreLigada,
                        dispositivo.ImpReciboCliente,
                        dispositivo.UsuarioAutonomo_Id,
                        dispositivo.RecPix,
                        dispositivo.Tempo_Sessao
                    }, transacao);
                // Commit makes the row visible and releases the table lock. If an exception comes
                // earlier, Commit is skipped, so this method never commits the insert, and the
                // connection is closed in finally.
                transacao.Commit();
            }
            catch (System.Exception ex)
            {
                // Only the message is carried over. The original exception type, stack trace and
                // inner exception are not passed on, so callers can only catch System.Exception.
                // Every method in this class uses the same pattern.
                throw new System.Exception(ex.Message);
            }
            finally
            {
                // Close and then Dispose run on every exit path, including after the rethrow
                // above.
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Atualiza os dados de um dispositivo no banco de dados.
        /// </summary>
        /// <param name="dispositivo">Dados com os valores atualizados que serão incluídos no repositório.</param>
        public void Alterar(Dispositivos dispositivo)
        {
            // This method uses no transaction: the single UPDATE runs on its own.
            IDbConnection conn = ObterConexao();
            try
            {
                // Every column except ATM_ID is overwritten from the object, so any property left
                // unset is written as its default or null. If no row has the given Dispositivo_Id,
                // no row changes and no error is raised, because the row count from Execute is
                // ignored.
                SqlMapper.Execute(conn, "UPDATE ATM SET " +
                    "NOME = :Descricao, IDPAIS = :IdPais, UF = :UF, IDMUNICIPIO = :IdMunicipio, LOGRADOURO = :Logradouro, NUMERO = :Numero, " +
                    "BAIRRO = :Bairro, COMPLEMENTO = :Complemento, CEP = :CEP, LAT = :LAT, LNG = :LNG, SERIAL = :Serial, IDPARCEIRO = :IdParceiro_Bil, " +
                    "IDUSUARIO = :IdUsuario_Bil, RECDIN = :RecDin, RECDEB = :RecDeb, RECCRED = :RecCred, VALMINSANGRIA = :ValMinSangria, SITUACAO = :Situacao, " +
                    "VALMAXSANGRIA = :ValMaxSangria, RECDINCEL = :RecDinCel, RECDEBCEL = :RecDebCel, RECCREDCEL = :RecCredCel, TIPODISP = :TipoDisp, INTEGRADORTEF = :IntegradorTEF, POSTELASEMPRELIGADA = :TelaSempreLigada, " +
                    "POSRECIBOCLIENTE = :ImpReciboCliente, USUARIOAUT_ID = :UsuarioAutonomo_Id, RECPIX = :RecPix, TEMPO_SESSAO = :Tempo_Sessao WHERE ATM_ID = :Dispositivo_Id",
                    new
                    {
                        dispositivo.Descricao,
                        dispositivo.IdPais,
                        dispositivo.UF,
                        dispositivo.IdMunicipio,
                        dispositivo.Logradouro,
                        dispositivo.Numero,
                        dispositivo.Bairro,
                        dispositivo.Complemento,
                        dispositivo.CEP,
                        dispositivo.LAT,
                        dispositivo.LNG,
                        dispositivo.Serial,
                        dispositivo.IdParceiro_Bil,
                        dispositivo.IdUsuario_Bil,
                        dispositivo.RecDin,
                        dispositivo.RecDeb,
                        dispositivo.RecCred,
                        dispositivo.ValMinSangria,
                        dispositivo.Situacao,
                        dispositivo.ValMaxSangria,
                        dispositivo.RecDinCel,
                        dispositivo.RecDebCel,
                        dispositivo.RecCredCel,
                        dispositivo.TipoDisp,
                        dispositivo.IntegradorTEF,
                        dispositivo.TelaSempreLigada,
                        dispositivo.ImpReciboCliente,
                        dispositivo.UsuarioAutonomo_Id,
                        dispositivo.Dispositivo_Id,
                        dispositivo.RecPix,
                        dispositivo.Tempo_Sessao
                    });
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
        /// Exclui um dispositivo do banco de dados.
        /// </summary>
        /// <param name="dispositivo">Dados do dispositivo que será excluído do repositório.</param>
        public void Excluir(Dispositivos dispositivo)
        {
            IDbConnection conn = ObterConexao();
            try
            {
                // Only Dispositivo_Id is read from the object. If the id matches no row, nothing
                // is deleted and no error is raised.
                SqlMapper.Execute(conn, "DELETE FROM ATM WHERE ATM_ID = :Dispositivo_Id",
                    new { dispositivo.Dispositivo_Id });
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
        /// Obtém todos os dispositivos que estão cadastrados na base de dados.
        /// </summary>
        public IEnumerable<Dispositivos> Obter()
        {
            IDbConnection conn = ObterConexao();
            try
            {
                // The aliases rename columns to entity property names, for example ATM_ID to
                // Dispositivo_Id and NOME to Descricao. Because of the INNER JOIN, a device whose
                // IDMUNICIPIO matches no MUNICIPIO row is left out of the result. The LEFT JOIN
                // keeps devices with no autonomous user; for those, UsuarioAutonomo_Nome is null
                // and Autonomo is 0, while a device with USUARIOAUT_ID set gets 1. Rows are
                // ordered by device name.
                string sql = "SELECT A.ATM_ID as Dispositivo_Id, A.NOME as Descricao, A.IDPAIS, A.UF, A.IDMUNICIPIO, M.NOME AS MUNICIPIO, A.LOGRADOURO, A.NUMERO, " +
                             "A.BAIRRO, A.COMPLEMENTO, A.CEP, A.LAT, A.LNG, A.SERIAL, A.IDPARCEIRO as IdParceiro_Bil, A.IDUSUARIO as IdUsuario_Bil, A.RECDIN, A.RECDEB, A.RECCRED, A.VALMINSANGRIA, A.SITUACAO, " +
                             "A.VALMAXSANGRIA, A.RECDINCEL, A.RECDEBCEL, A.RECCREDCEL, A.TIPODISP, A.INTEGRADORTEF, A.POSTELASEMPRELIGADA as TelaSempreLigada, A.POSRECIBOCLIENTE as ImpReciboCliente, A.USUARIOAUT_ID as UsuarioAutonomo_Id, " +
                             "U.NOME AS UsuarioAutonomo_Nome, CASE WHEN A.USUARIOAUT_ID IS NULL THEN 0 ELSE 1 END AS Autonomo, A.RECPIX, A.TEMPO_SESSAO " +
                             "FROM ATM A INNER JOIN MUNICIPIO M ON A.IDMUNICIPIO = M.IDMUNICIPIO LEFT JOIN RECPOS_USUARIO U ON A.USUARIOAUT_ID = U.USUARIO_ID " +
                             "ORDER BY A.NOME";

                // The Select is lazy, and the connection is closed in finally as soon as this
                // method returns. The result only works if SqlMapper.Query has already
                // buffered the rows; with an unbuffered query, enumerating it would fail.
                return SqlMapper.Query<Dispositivos>(conn, sql).Select(t => new Dispositivos()
                {
                    Dispositivo_Id = t.Dispositivo_Id,
                    Descricao = t.Descricao,
                    IdPais = t.IdPais,
                    UF = t.UF,
                    IdMunicipio = t.IdMunicipio,
                    Municipio = t.Municipio,
                    Logradouro = t.Logradouro,
                    Numero = t.Numero,
                    Bairro = t.Bairro,
                    Complemento = t.Complemento,
                    CEP = t.CEP,
                    LAT = t.LAT,
                    LNG = t.LNG,
                    Serial = t.Serial,
                    IdParceiro_Bil = t.IdParceiro_Bil,
                    IdUsuario_Bil = t.IdUsuario_Bil,
                    RecDin = t.RecDin,
                    RecDeb = t.RecDeb,
                    RecCred = t.RecCred,
                    ValMinSangria = t.ValMinSangria,
                    Situacao = t.Situacao,
                    SituacaoDesc = ((AtivoInativo)t.Situacao).GetDescription(),
                    ValMaxSangria = t.ValMaxSangria,
                    RecDinCel = t.RecDinCel,
                    RecDebCel = t.RecDebCel,
                    RecCredCel = t.RecCredCel,
                    TipoDisp = t.TipoDisp,
                    TipoDispDesc = ((DispositivoTipo)t.TipoDisp).GetDescription(),
                    IntegradorTEF = t.IntegradorTEF,
                    IntegradorTEFDesc = ((IntegradorTEF)t.IntegradorTEF).GetDescription(),
                    TelaSempreLigada = t.TelaSempreLigada,
                    ImpReciboCliente = t.ImpReciboCliente,
                    UsuarioAutonomo_Id = t.UsuarioAutonomo_Id,
                    UsuarioAutonomo_Nome = t.UsuarioAutonomo_Nome,
                    Autonomo = t.Autonomo,
                    RecPix = t.RecPix,
                    Tempo_Sessao = t.Tempo_Sessao
                });
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
            finally
            {
                // The connection is closed here before the caller enumerates the returned
                // sequence.
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Obtém um dispositivo pelo seu identificador.
        /// </summary>
        /// <param name="id">Identificador do dispositivo.</param>
        public Dispositivos Obter(int id)
        {
            IDbConnection conn = ObterConexao();
            try
            {
                // This is the same projection and joins as the list query, filtered by ATM_ID.
                // Because of the INNER JOIN on MUNICIPIO, an existing device whose municipality
                // has no match returns null, just like a missing id.
                string sql = "SELECT A.ATM_ID as Dispositivo_Id, A.NOME as Descricao, A.IDPAIS, A.UF, A.IDMUNICIPIO, M.NOME AS MUNICIPIO, A.LOGRADOURO, A.NUMERO, A.BAIRRO, " +
                             "A.COMPLEMENTO, A.CEP, A.LAT, A.LNG, A.SERIAL, A.IDPARCEIRO as IdParceiro_Bil, A.IDUSUARIO as IdUsuario_Bil, A.RECDIN, A.RECDEB, A.RECCRED, A.VALMINSANGRIA, A.SITUACAO, A.VALMAXSANGRIA, " +
                             "A.RECDINCEL, A.RECDEBCEL, A.RECCREDCEL, A.TIPODISP, A.INTEGRADORTEF, A.POSTELASEMPRELIGADA as TelaSempreLigada, A.POSRECIBOCLIENTE as ImpReciboCliente, A.USUARIOAUT_ID as UsuarioAutonomo_Id, " +
                             "U.NOME AS UsuarioAutonomo_Nome, CASE WHEN A.USUARIOAUT_ID IS NULL THEN 0 ELSE 1 END AS Autonomo, A.RECPIX, A.TEMPO_SESSAO FROM ATM A " +
                             "INNER JOIN MUNICIPIO M ON A.IDMUNICIPIO = M.IDMUNICIPIO LEFT JOIN RECPOS_USUARIO U ON A.USUARIOAUT_ID = U.USUARIO_ID WHERE ATM_ID = :dispositivo_Id " +
                             "ORDER BY A.NOME";

                // The anonymous object's member dispositivo_Id binds to :dispositivo_Id in the
                // WHERE clause.
                var dispositivos = SqlMapper.Query<Dispositivos>(conn, sql, new { dispositivo_Id = id });

                // Any and the later First both enumerate the same query result; an empty result
                // skips straight to the null return.
                if (dispositivos.Any())
                {
                    // Only the first row is copied, because First stops after one element. The
                    // copy sets SituacaoDesc, TipoDispDesc and IntegradorTEFDesc by casting the
                    // integer codes to AtivoInativo, DispositivoTipo and IntegradorTEF and calling
                    // GetDescription.
                    return dispositivos.Select(t => new Dispositivos()
                    {
                        Dispositivo_Id = t.Dispositivo_Id,
                        Descricao = t.Descricao,
                        IdPais = t.IdPais,
                        UF = t.UF,
                        IdMunicipio = t.IdMunicipio,
                        Municipio = t.Municipio,
                        Logradouro = t.Logradouro,
                        Numero = t.Numero,
                        Bairro = t.Bairro,
                        Complemento = t.Complemento,
                        CEP = t.CEP,
                        LAT = t.LAT,
                        LNG = t.LNG,
                        Serial = t.Serial,
                        IdParceiro_Bil = t.IdParceiro_Bil,
                        IdUsuario_Bil = t.IdUsuario_Bil,
                        RecDin = t.RecDin,
                        RecDeb = t.RecDeb,
                        RecCred = t.RecCred,
                        ValMinSangria = t.ValMinSangria,
                        Situacao = t.Situacao,
                        SituacaoDesc = ((AtivoInativo)t.Situacao).GetDescription(),
                        ValMaxSangria = t.ValMaxSangria,
                        RecDinCel = t.RecDinCel,
                        RecDebCel = t.RecDebCel,
                        RecCredCel = t.RecCredCel,
                        TipoDisp = t.TipoDisp,
                        TipoDispDesc = ((DispositivoTipo)t.TipoDisp).GetDescription(),
                        IntegradorTEF = t.IntegradorTEF,
                        IntegradorTEFDesc = ((IntegradorTEF)t.IntegradorTEF).GetDescription(),
                        TelaSempreLigada = t.TelaSempreLigada,
                        ImpReciboCliente = t.ImpReciboCliente,
                        UsuarioAutonomo_Id = t.UsuarioAutonomo_Id,
                        UsuarioAutonomo_Nome = t.UsuarioAutonomo_Nome,
                        Autonomo = t.Autonomo,
                        RecPix = t.RecPix,
                        Tempo_Sessao = t.Tempo_Sessao
                    }).First();
                }
                // Callers must handle null for an unknown id.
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
        /// Obtém um dispositivo pelo seu serial.
        /// </summary>
        /// <param name="serial">Serial do dispositivo.</param>
        public Dispositivos Obter(string serial)
        {
            IDbConnection conn = ObterConexao();
            try
            {
                // This is the same projection, filtered by SERIAL. The query does not assume
                // serials are unique: if several devices share one, ORDER BY A.NOME decides which
                // is returned. For example, matches named "Loja B" and "Loja A" return "Loja A".
                string sql = "SELECT A.ATM_ID as Dispositivo_Id, A.NOME as Descricao, A.IDPAIS, A.UF, A.IDMUNICIPIO, M.NOME AS MUNICIPIO, A.LOGRADOURO, A.NUMERO, A.BAIRRO, " +
                             "A.COMPLEMENTO, A.CEP, A.LAT, A.LNG, A.SERIAL, A.IDPARCEIRO as IdParceiro_Bil, A.IDUSUARIO as IdUsuario_Bil, A.RECDIN, A.RECDEB, A.RECCRED, A.VALMINSANGRIA, A.SITUACAO, A.VALMAXSANGRIA, " +
                             "A.RECDINCEL, A.RECDEBCEL, A.RECCREDCEL, A.TIPODISP, A.INTEGRADORTEF, A.POSTELASEMPRELIGADA as TelaSempreLigada, A.POSRECIBOCLIENTE as ImpReciboCliente, A.USUARIOAUT_ID as UsuarioAutonomo_Id, " +
                             "U.NOME AS UsuarioAutonomo_Nome, CASE WHEN A.USUARIOAUT_ID IS NULL THEN 0 ELSE 1 END AS Autonomo, A.RECPIX, A.TEMPO_SESSAO FROM ATM A " +
                             "INNER JOIN MUNICIPIO M ON A.IDMUNICIPIO = M.IDMUNICIPIO LEFT JOIN RECPOS_USUARIO U ON A.USUARIOAUT_ID = U.USUARIO_ID WHERE SERIAL = :serial " +
                             "ORDER BY A.NOME";

                // The serial is bound as a parameter, not concatenated into the SQL text.
                var dispositivos = SqlMapper.Query<Dispositivos>(conn, sql, new { serial = serial });

                // An empty result, including an unknown serial or a device dropped by the
                // municipality join, leads to the null return.
                if (dispositivos.Any())
                {
                    // As in the lookup by id, only the first ordered row is projected, and its
                    // three description fields are filled from the enum casts.
                    return dispositivos.Select(t => new Dispositivos()
                    {
                        Dispositivo_Id = t.Dispositivo_Id,
                        Descricao = t.Descricao,
                        IdPais = t.IdPais,
                        UF = t.UF,
                        IdMunicipio = t.IdMunicipio,
                        Municipio = t.Municipio,
                        Logradouro = t.Logradouro,
                        Numero = t.Numero,
                        Bairro = t.Bairro,
                        Complemento = t.Complemento,
                        CEP = t.CEP,
                        LAT = t.LAT,
                        LNG = t.LNG,
                        Serial = t.Serial,
                        IdParceiro_Bil = t.IdParceiro_Bil,
                        IdUsuario_Bil = t.IdUsuario_Bil,
                        RecDin = t.RecDin,
                        RecDeb = t.RecDeb,
                        RecCred = t.RecCred,
                        ValMinSangria = t.ValMinSangria,
                        Situacao = t.Situacao,
                        SituacaoDesc = ((AtivoInativo)t.Situacao).GetDescription(),
                        ValMaxSangria = t.ValMaxSangria,
                        RecDinCel = t.RecDinCel,
                        RecDebCel = t.RecDebCel,
                        RecCredCel = t.RecCredCel,
                        TipoDisp = t.TipoDisp,
                        TipoDispDesc = ((DispositivoTipo)t.TipoDisp).GetDescription(),
                        IntegradorTEF = t.IntegradorTEF,
                        IntegradorTEFDesc = ((IntegradorTEF)t.IntegradorTEF).GetDescription(),
                        TelaSempreLigada = t.TelaSempreLigada,
                        ImpReciboCliente = t.ImpReciboCliente,
                        UsuarioAutonomo_Id = t.UsuarioAutonomo_Id,
                        UsuarioAutonomo_Nome = t.UsuarioAutonomo_Nome,
                        Autonomo = t.Autonomo,
                        RecPix = t.RecPix,
                        Tempo_Sessao = t.Tempo_Sessao
                    }).First();
                }
                // Null means no device with this serial passed the joins.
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
        /// Obtém o próximo Id para o dispositivo.
        /// </summary>
        private decimal ObterProximoId()
        {
            // This is a separate connection from the caller's insert; Incluir holds the table lock
            // that keeps the id from being read twice.
            IDbConnection conn = ObterConexao();
            // This runs outside the caller's transaction, so it sees only committed rows. That is
            // why Incluir must take the lock first.
            try
            {
                // COALESCE handles the empty table: with no rows, MAX is null and the result is 0
                // + 1 = 1. With ATM_IDs 3 and 41, the result is 42. Gaps left by deletes are not
                // reused.
                string sql = "SELECT COALESCE(MAX(ATM_ID),0) + 1 as Proximo_Id FROM ATM";

                // The aggregate always yields exactly one row, so First does not fail on an empty
                // table. The value is read through Sequencia.Proximo_Id as a decimal.
                return SqlMapper.Query<Sequencia>(conn, sql).First().Proximo_Id;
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
