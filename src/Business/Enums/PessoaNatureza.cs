using System.ComponentModel;

namespace ObroLor.Backoffice.Business.Enums
{
    /// <summary>
    /// Natureza de uma pessoa: o valor da coluna PESSOA.NATUREZA.
    /// </summary>
    public enum PessoaNatureza
    {
        [Description("Pessoa Física")]
        PessoaFisica = 1,

        [Description("Pessoa Jurídica")]
        PessoaJuridica = 2
    }
}
