using System;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;

namespace ObroLor.Backoffice.Data.Repository
{
    /// <summary>
    /// Classe base para a instância dos repositórios de acesso ao banco de dados.
    /// </summary>
    public abstract class RepositorioBase
    {
        /// <summary>
        /// String de conexão com o banco de dados.
        /// </summary>
        string _connectionString;

        /// <summary>
        /// Retorna uma nova instância da classe base do repositório.
        /// </summary>
        protected RepositorioBase()
        {
            // This throws NullReferenceException at construction if no "ConnectionString" entry
            // exists in the configuration.
            _connectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
        }

        /// <summary>
        /// Obtém uma nova conexão com o banco de dados.
        /// </summary>
        [Obsolete]
        protected IDbConnection ObterConexao()
        {
            // The connection comes back already open, and each call opens a new one. The caller
            // must close and dispose it.
            OracleConnection conn = new OracleConnection(_connectionString);
            conn.Open();
            return conn;
        }
    }
}
