// Substituto do cliente e do servidor Oracle: não há servidor Oracle aqui, então esta
// OracleConnection repassa cada chamada a uma NpgsqlConnection, que fala com um PostgreSQL.
using System.Data.Common;
using Npgsql;

namespace System.Data.OracleClient
{
    /// <summary>
    /// Conexão com o banco de dados que repassa cada chamada a uma NpgsqlConnection.
    /// </summary>
    public sealed class OracleConnection : DbConnection
    {
        /// <summary>
        /// Conexão com o PostgreSQL que recebe as chamadas.
        /// </summary>
        readonly NpgsqlConnection _conexao;

        /// <summary>
        /// Retorna uma nova conexão a partir da string de conexão.
        /// </summary>
        public OracleConnection(string connectionString)
        {
            _conexao = new NpgsqlConnection(connectionString);
        }

        public override string ConnectionString
        {
            get { return _conexao.ConnectionString; }
            set { _conexao.ConnectionString = value; }
        }

        public override string Database => _conexao.Database;

        public override string DataSource => _conexao.DataSource;

        public override string ServerVersion => _conexao.ServerVersion;

        public override ConnectionState State => _conexao.State;

        public override void ChangeDatabase(string databaseName) => _conexao.ChangeDatabase(databaseName);

        public override void Open() => _conexao.Open();

        public override void Close() => _conexao.Close();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => _conexao.BeginTransaction(isolationLevel);

        protected override DbCommand CreateDbCommand() => _conexao.CreateCommand();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _conexao.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
