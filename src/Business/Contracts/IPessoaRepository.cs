using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Business.Enums;
using System.Collections.Generic;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contrato do repositório de pessoas.
    /// </summary>
    public interface IPessoaRepository
    {
        /// <summary>
        /// Obtém uma pessoa pelo seu identificador.
        /// </summary>
        Pessoas Obter(int id);

        /// <summary>
        /// Obtém todas as pessoas cadastradas.
        /// </summary>
        IEnumerable<Pessoas> Obter();

        /// <summary>
        /// Obtém as pessoas da natureza informada.
        /// </summary>
        IEnumerable<Pessoas> Obter(PessoaNatureza natureza);
    }
}
