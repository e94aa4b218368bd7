using ObroLor.Backoffice.Business.Entities;
using System.Collections.Generic;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contrato do repositório de tipos de agente.
    /// </summary>
    public interface IAgenteTipoRepository
    {
        /// <summary>
        /// Inclui um novo tipo de agente.
        /// </summary>
        void Incluir(AgenteTipos agenteTipo);

        /// <summary>
        /// Atualiza os dados de um tipo de agente.
        /// </summary>
        void Alterar(AgenteTipos agenteTipo);

        /// <summary>
        /// Exclui um tipo de agente.
        /// </summary>
        void Excluir(AgenteTipos agenteTipo);

        /// <summary>
        /// Obtém todos os tipos de agente.
        /// </summary>
        IEnumerable<AgenteTipos> Obter();

        /// <summary>
        /// Obtém um tipo de agente pelo seu identificador.
        /// </summary>
        AgenteTipos Obter(int id);
    }
}
