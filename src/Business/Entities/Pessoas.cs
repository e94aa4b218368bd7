namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Pessoa física ou jurídica, da tabela PESSOA.
    /// </summary>
    public class Pessoas
    {
        public decimal IdPessoa { get; set; }

        public string NomeRSocial { get; set; }

        public int Natureza { get; set; }

        public string NaturezaDesc { get; set; }

        public string CPFCNPJ { get; set; }

        public string NomeFantasia { get; set; }
    }
}
