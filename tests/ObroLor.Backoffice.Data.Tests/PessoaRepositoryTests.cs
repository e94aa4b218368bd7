/*
 * Tests PessoaRepository, which combines PESSOA with the document held in PESSOAFISICA or
 * PESSOAJURIDICA. The constructor clears both document tables before PESSOA. InserirPessoa seeds a
 * person with an optional CPF or CNPJ row, which allows mismatched cases such as a natureza 1
 * person that has only a CNPJ. The tests check the F or J description, which document is returned,
 * the filters in Obter() and the natureza filter.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Business.Enums;
using ObroLor.Backoffice.Data.Repository;
using System;
using System.Linq;
using Xunit;

namespace ObroLor.Backoffice.Data.Tests
{
    public class PessoaRepositoryTests
    {
        readonly PessoaRepository _repositorio = new PessoaRepository();

        public PessoaRepositoryTests()
        {
            Banco.Executar("DELETE FROM PESSOAFISICA");
            Banco.Executar("DELETE FROM PESSOAJURIDICA");
            Banco.Executar("DELETE FROM PESSOA");
        }

        /// <summary>
        /// Writes the PESSOA row, then a document row only for the arguments given. Passing neither
        /// leaves the person without any document.
        /// </summary>
        static void InserirPessoa(int id, string nome, int natureza, DateTime dataRegistro, string cpf = null, string cnpj = null, string nomeFantasia = null)
        {
            Banco.Executar("INSERT INTO PESSOA (IDPESSOA, NOMEPESSOA, NATUREZA, DATAREGISTRO) VALUES (:id, :nome, :natureza, :dataRegistro)",
                new { id, nome, natureza, dataRegistro });
            if (cpf != null)
            {
                Banco.Executar("INSERT INTO PESSOAFISICA (IDPESSOA, CPF) VALUES (:id, :cpf)", new { id, cpf });
            }
            if (cnpj != null)
            {
                Banco.Executar("INSERT INTO PESSOAJURIDICA (IDPESSOA, CNPJ, NOMEFANTASIA) VALUES (:id, :cnpj, :nomeFantasia)", new { id, cnpj, nomeFantasia });
            }
        }

        [Fact]
        public void ObterPorId_DevolveCPFParaNatureza1ECNPJParaNatureza2()
        {
            InserirPessoa(1, "Ana Souza", 1, new DateTime(2021, 3, 1), cpf: "12345678901");
            InserirPessoa(2, "Souza Comércio Ltda", 2, new DateTime(2021, 3, 1), cnpj: "12345678000199", nomeFantasia: "Mercado Souza");

            Pessoas fisica = _repositorio.Obter(1);
            Pessoas juridica = _repositorio.Obter(2);

            // Natureza 1 yields "F" with the CPF and no fantasy name. Natureza 2 yields "J" with
            // the CNPJ and the fantasy name.
            Assert.Equal(new object[] { 1m, "Ana Souza", 1, "F", "12345678901", null },
                new object[] { fisica.IdPessoa, fisica.NomeRSocial, fisica.Natureza, fisica.NaturezaDesc, fisica.CPFCNPJ, fisica.NomeFantasia });
            Assert.Equal(new object[] { 2m, "Souza Comércio Ltda", 2, "J", "12345678000199", "Mercado Souza" },
                new object[] { juridica.IdPessoa, juridica.NomeRSocial, juridica.Natureza, juridica.NaturezaDesc, juridica.CPFCNPJ, juridica.NomeFantasia });
        }

        [Fact]
        public void Obter_MantemDocumentoDaNaturezaERegistroDesde01062020()
        {
            InserirPessoa(1, "Bruno Lima", 1, new DateTime(2021, 1, 10), cpf: "11111111111");
            InserirPessoa(2, "Alfa Serviços", 2, new DateTime(2020, 6, 1), cnpj: "22222222000122", nomeFantasia: "Alfa");
            // This person has natureza 1 but only a CNPJ, so the person is expected to be left
            // out.
            InserirPessoa(3, "Carla Dias", 1, new DateTime(2021, 1, 10), cnpj: "33333333000133");
            // Registered one day before Alfa's registration day, so this person is expected to be
            // left out. Alfa itself stays, which means the boundary day is included.
            InserirPessoa(4, "Daniel Reis", 1, new DateTime(2020, 5, 31), cpf: "44444444444");
            // Natureza 3 is neither 1 nor 2 and is expected to be left out.
            InserirPessoa(5, "Elisa Melo", 3, new DateTime(2021, 1, 10), cpf: "55555555555");

            var pessoas = _repositorio.Obter().ToList();

            // Id 2 comes before id 1, so the list is not in id order. The expected order is
            // alphabetical by NomeRSocial.
            Assert.Equal(new[] { "Alfa Serviços", "Bruno Lima" }, pessoas.Select(p => p.NomeRSocial));
            Assert.Equal(new[] { "22222222000122", "11111111111" }, pessoas.Select(p => p.CPFCNPJ));
            Assert.Equal(new[] { "J", "F" }, pessoas.Select(p => p.NaturezaDesc));
        }

        [Fact]
        public void ObterPorNatureza_DevolveSomenteAsPessoasDaNatureza()
        {
            // These registrations fall before the cutoff that Obter() applies, yet Obter(natureza)
            // is still expected to return them.
            InserirPessoa(1, "Bruno Lima", 1, new DateTime(2019, 1, 10), cpf: "11111111111");
            InserirPessoa(2, "Alfa Serviços", 2, new DateTime(2019, 1, 10), cnpj: "22222222000122", nomeFantasia: "Alfa");
            // Carla has no document row. Single() throws unless exactly one person comes back, so
            // her presence in the natureza 1 list would fail the test.
            InserirPessoa(3, "Carla Dias", 1, new DateTime(2019, 1, 10));

            Pessoas fisica = _repositorio.Obter(PessoaNatureza.PessoaFisica).Single();
            Pessoas juridica = _repositorio.Obter(PessoaNatureza.PessoaJuridica).Single();

            Assert.Equal(new object[] { 1m, "F", "11111111111", null }, new object[] { fisica.IdPessoa, fisica.NaturezaDesc, fisica.CPFCNPJ, fisica.NomeFantasia });
            Assert.Equal(new object[] { 2m, "J", "22222222000122", "Alfa" }, new object[] { juridica.IdPessoa, juridica.NaturezaDesc, juridica.CPFCNPJ, juridica.NomeFantasia });
        }
    }
}
