/*
 * Tests AgenteTipoRepository against the shared test database, seeding some rows directly through
 * Banco. Each test starts with an empty RECPOS_AGENTETIPO, and the tests check id generation,
 * updates, deletes, ordering and error reporting.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;
using System.Linq;
using Xunit;

namespace ObroLor.Backoffice.Data.Tests
{
    public class AgenteTipoRepositoryTests
    {
        readonly AgenteTipoRepository _repositorio = new AgenteTipoRepository();

        public AgenteTipoRepositoryTests()
        {
            // xUnit builds a new instance for each test, so this delete runs before every test.
            Banco.Executar("DELETE FROM RECPOS_AGENTETIPO");
        }

        [Fact]
        public void Incluir_GeraMaximoMaisUmEGravaNoArgumento()
        {
            var primeiro = new AgenteTipos { Nome = "Correspondente", Situacao = 1 };
            _repositorio.Incluir(primeiro);
            Assert.Equal(1m, primeiro.AgenteTipo_Id);

            // A row with id 7 is inserted behind the repository's back. The next generated id is
            // 8, which is the highest id plus one. Counting rows would have given 3.
            Banco.Executar("INSERT INTO RECPOS_AGENTETIPO (AGENTETIPO_ID, NOME, SITUACAO) VALUES (:id, :nome, 0)", new { id = 7, nome = "Lotérica" });
            var segundo = new AgenteTipos { Nome = "Farmácia", Situacao = 0 };
            _repositorio.Incluir(segundo);
            Assert.Equal(8m, segundo.AgenteTipo_Id);

            AgenteTipos lido = _repositorio.Obter(1);
            Assert.Equal("Correspondente", lido.Nome);
            Assert.Equal(1, lido.Situacao);
        }

        [Fact]
        public void Alterar_SobrescreveNomeESituacao()
        {
            var agenteTipo = new AgenteTipos { Nome = "Correspondente", Situacao = 1 };
            _repositorio.Incluir(agenteTipo);

            _repositorio.Alterar(new AgenteTipos { AgenteTipo_Id = agenteTipo.AgenteTipo_Id, Nome = "Banco", Situacao = 0 });

            AgenteTipos lido = _repositorio.Obter((int)agenteTipo.AgenteTipo_Id);
            Assert.Equal("Banco", lido.Nome);
            Assert.Equal(0, lido.Situacao);
        }

        [Fact]
        public void Excluir_RemoveSomenteOTipoInformado()
        {
            var excluido = new AgenteTipos { Nome = "Correspondente", Situacao = 1 };
            var mantido = new AgenteTipos { Nome = "Banco", Situacao = 1 };
            _repositorio.Incluir(excluido);
            _repositorio.Incluir(mantido);

            _repositorio.Excluir(excluido);

            // Only the kept type's id remains after the delete.
            Assert.Equal(new[] { mantido.AgenteTipo_Id }, _repositorio.Obter().Select(a => a.AgenteTipo_Id));
        }

        [Fact]
        public void Obter_ListaEmOrdemDeIdENaoAchaIdDesconhecido()
        {
            // The rows are inserted out of order, so the sorted listing shows that Obter() orders
            // by id and not by insertion.
            foreach (int id in new[] { 3, 1, 2 })
            {
                Banco.Executar("INSERT INTO RECPOS_AGENTETIPO (AGENTETIPO_ID, NOME, SITUACAO) VALUES (:id, :nome, 1)", new { id, nome = "Tipo " + id });
            }

            Assert.Equal(new[] { "Tipo 1", "Tipo 2", "Tipo 3" }, _repositorio.Obter().Select(a => a.Nome));
            // An unknown id yields null rather than an exception.
            Assert.Null(_repositorio.Obter(99));
        }

        [Fact]
        public void Incluir_ErroDoBancoSaiComoExceptionComAMensagemDoBanco()
        {
            // A 101-character name is expected to be rejected by the database.
            var agenteTipo = new AgenteTipos { Nome = new string('x', 101), Situacao = 1 };

            var erro = Assert.Throws<Exception>(() => _repositorio.Incluir(agenteTipo));

            // The assertion only requires the database's error code to appear in the message of
            // the plain Exception that is thrown.
            Assert.Contains("22001", erro.Message);
            // The failed insert leaves no row behind.
            Assert.Empty(_repositorio.Obter());
        }
    }
}
