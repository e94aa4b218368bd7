/*
 * Tests DispositivoRepository by writing devices and reading them back column by column. The
 * constructor empties ATM, MUNICIPIO and RECPOS_USUARIO, then seeds municipio 10 and user 20,
 * which are the ids every NovoDispositivo points to. The Municipio and UsuarioAutonomo_Nome values
 * read back therefore equal the names set in NovoDispositivo. AssertIguais compares every public
 * property, so any column the repository drops or maps to the wrong property fails these tests.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace ObroLor.Backoffice.Data.Tests
{
    public class DispositivoRepositoryTests
    {
        readonly DispositivoRepository _repositorio = new DispositivoRepository();

        public DispositivoRepositoryTests()
        {
            Banco.Executar("DELETE FROM ATM");
            Banco.Executar("DELETE FROM MUNICIPIO");
            Banco.Executar("DELETE FROM RECPOS_USUARIO");
            // Ids 10 and 20 must match IdMunicipio and UsuarioAutonomo_Id in NovoDispositivo. The
            // names must match Municipio and UsuarioAutonomo_Nome.
            Banco.Executar("INSERT INTO MUNICIPIO (IDMUNICIPIO, NOME) VALUES (:id, :nome)", new { id = 10, nome = "Recife" });
            Banco.Executar("INSERT INTO RECPOS_USUARIO (USUARIO_ID, NOME) VALUES (:id, :nome)", new { id = 20, nome = "Operador" });
        }

        /// <summary>
        /// Um dispositivo com um valor diferente em cada coluna, e as colunas lidas das outras tabelas.
        /// </summary>
        static Dispositivos NovoDispositivo(string descricao, string serial)
        {
            return new Dispositivos
            {
                Descricao = descricao, IdPais = 55, UF = "PE", IdMunicipio = 10, Municipio = "Recife",
                Logradouro = "Rua da Aurora", Numero = "100", Bairro = "Boa Vista", Complemento = "Loja 2", CEP = "50050000",
                LAT = -8.0576m, LNG = -34.8829m, Serial = serial, IdParceiro_Bil = 30, IdUsuario_Bil = 40,
                RecDin = 2, RecDeb = 3, RecCred = 4, ValMinSangria = 150.25m, Situacao = 1, SituacaoDesc = "Ativo",
                ValMaxSangria = 5000.75m, RecDinCel = 5, RecDebCel = 6, RecCredCel = 7,
                TipoDisp = 2, TipoDispDesc = "POS", IntegradorTEF = 2, IntegradorTEFDesc = "PayGo",
                TelaSempreLigada = 8, ImpReciboCliente = 9, UsuarioAutonomo_Id = 20, UsuarioAutonomo_Nome = "Operador",
                Autonomo = 1, RecPix = 11, Tempo_Sessao = 300
            };
        }

        /// <summary>
        /// Walks every public property by reflection and compares the boxed values with static
        /// object.Equals. Two nulls are therefore equal, and decimals compare by value, so 150.25m
        /// equals 150.250m whatever scale the database returns. The failure message names the
        /// property and shows both values.
        /// </summary>
        static void AssertIguais(Dispositivos esperado, Dispositivos obtido)
        {
            foreach (var propriedade in typeof(Dispositivos).GetProperties())
            {
                Assert.True(Equals(propriedade.GetValue(esperado), propriedade.GetValue(obtido)),
                    propriedade.Name + ": " + propriedade.GetValue(esperado) + " <> " + propriedade.GetValue(obtido));
            }
        }

        [Fact]
        public void Incluir_ObterPorIdDevolveTodasAsColunas()
        {
            Dispositivos dispositivo = NovoDispositivo("Caixa 1", "SN-1");

            _repositorio.Incluir(dispositivo);

            // The id is written back into the argument, starting at 1 on the empty table.
            Assert.Equal(1m, dispositivo.Dispositivo_Id);
            AssertIguais(dispositivo, _repositorio.Obter(1));
        }

        [Fact]
        public void Incluir_AoMesmoTempoGeraIdsDistintos()
        {
            var dispositivos = Enumerable.Range(1, 8).Select(i => NovoDispositivo("Caixa " + i, "SN-" + i)).ToList();

            // Eight inserts run at once, each through its own repository. The ids are read back
            // from the table, so two inserts that got the same id would leave fewer than eight
            // distinct values. An insert that throws fails the test through Parallel.ForEach.
            Parallel.ForEach(dispositivos, new ParallelOptions { MaxDegreeOfParallelism = 8 }, d => new DispositivoRepository().Incluir(d));

            Assert.Equal(8, _repositorio.Obter().Select(d => d.Dispositivo_Id).Distinct().Count());
        }

        [Fact]
        public void Alterar_SobrescreveTodasAsColunas()
        {
            Dispositivos dispositivo = NovoDispositivo("Caixa 1", "SN-1");
            _repositorio.Incluir(dispositivo);

            // The changes cover strings, ints and a decimal, and they clear the nullable user id.
            // The joined user name must then come back null as well.
            dispositivo.Descricao = "Caixa 2";
            dispositivo.Serial = "SN-2";
            dispositivo.Situacao = 0;
            dispositivo.SituacaoDesc = "Inativo";
            dispositivo.TipoDisp = 1;
            dispositivo.TipoDispDesc = "ATM";
            dispositivo.IntegradorTEF = 0;
            dispositivo.IntegradorTEFDesc = "Nenhum";
            dispositivo.ValMaxSangria = 800m;
            dispositivo.UsuarioAutonomo_Id = null;
            dispositivo.UsuarioAutonomo_Nome = null;
            dispositivo.Autonomo = 0;
            _repositorio.Alterar(dispositivo);

            AssertIguais(dispositivo, _repositorio.Obter((int)dispositivo.Dispositivo_Id));
        }

        [Fact]
        public void Excluir_RemoveSomenteODispositivoInformado()
        {
            Dispositivos excluido = NovoDispositivo("Caixa 1", "SN-1");
            Dispositivos mantido = NovoDispositivo("Caixa 2", "SN-2");
            _repositorio.Incluir(excluido);
            _repositorio.Incluir(mantido);

            _repositorio.Excluir(excluido);

            // Only the kept device remains after the delete.
            Assert.Equal(new[] { "Caixa 2" }, _repositorio.Obter().Select(d => d.Descricao));
        }

        [Fact]
        public void Obter_ListaEmOrdemDeNomeSemOsDeMunicipioInexistente()
        {
            Dispositivos zeta = NovoDispositivo("Zeta", "SN-1");
            Dispositivos alfa = NovoDispositivo("Alfa", "SN-2");
            Dispositivos semMunicipio = NovoDispositivo("Meio", "SN-3");
            // Municipio 99 is never seeded, so this device is expected to be missing from the
            // listing.
            semMunicipio.IdMunicipio = 99;
            _repositorio.Incluir(zeta);
            _repositorio.Incluir(alfa);
            _repositorio.Incluir(semMunicipio);

            var dispositivos = _repositorio.Obter().ToList();

            // Alfa is inserted after Zeta yet comes first, so the listing is ordered by Descricao.
            Assert.Equal(new[] { "Alfa", "Zeta" }, dispositivos.Select(d => d.Descricao));
            // The listed rows must carry every column, not only the description.
            AssertIguais(alfa, dispositivos[0]);
        }

        [Fact]
        public void ObterPorSerial_DevolveODispositivoOuNull()
        {
            Dispositivos dispositivo = NovoDispositivo("Caixa 1", "SN-1");
            // Another device is inserted first, so a lookup that simply returned the first row
            // would fail.
            _repositorio.Incluir(NovoDispositivo("Caixa 2", "SN-2"));
            _repositorio.Incluir(dispositivo);

            AssertIguais(dispositivo, _repositorio.Obter("SN-1"));
            // An unknown serial yields null.
            Assert.Null(_repositorio.Obter("SN-9"));
        }
    }
}
