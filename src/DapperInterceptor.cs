using Dapper;
using System.Collections.Generic;
using System.Data;

namespace ObroLor.Backoffice.Data.Repository
{
    /// <summary>
    /// Ponto único de execução dos comandos dos repositórios pelo Dapper.
    /// </summary>
    public static class DapperInterceptor
    {
        /// <summary>
        /// Executa um comando e retorna o número de linhas afetadas.
        /// </summary>
        public static int Execute(IDbConnection conn, string sql, object param = null, IDbTransaction transacao = null)
        {
            return conn.Execute(sql, param, transacao);
        }

        /// <summary>
        /// Executa uma consulta e retorna as linhas já lidas, de modo que possam ser usadas depois que a conexão é fechada.
        /// </summary>
        public static IEnumerable<T> Query<T>(IDbConnection conn, string sql, object param = null)
        {
            return conn.Query<T>(sql, param, buffered: true);
        }
    }
}
