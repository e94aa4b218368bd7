using Dapper;
using System.Configuration;
using System.Data.OracleClient;
using Xunit;

// Os testes dividem um só banco de dados: nenhum roda ao mesmo tempo que outro.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObroLor.Backoffice.Data.Tests
{
    /// <summary>
    /// Acesso direto ao banco dos testes, para preparar as linhas que a biblioteca não inclui.
    /// </summary>
    static class Banco
    {
        /// <summary>
        /// Executa um comando com parâmetros na conexão "ConnectionString" da configuração.
        /// </summary>
        public static void Executar(string sql, object param = null)
        {
            using (var conn = new OracleConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                conn.Execute(sql, param);
            }
        }
    }
}
