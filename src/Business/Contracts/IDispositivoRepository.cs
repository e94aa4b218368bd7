using ObroLor.Backoffice.Business.Entities;
using System.Collections.Generic;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contrato do repositório de dispositivos.
    /// </summary>
    public interface IDispositivoRepository
    {
        /// <summary>
        /// Inclui um novo dispositivo.
        /// </summary>
        void Incluir(Dispositivos dispositivo);

        /// <summary>
        /// Atualiza os dados de um dispositivo.
        /// </summary>
        void Alterar(Dispositivos dispositivo);

        /// <summary>
        /// Exclui um dispositivo.
        /// </summary>
        void Excluir(Dispositivos dispositivo);

        /// <summary>
        /// Obtém todos os dispositivos.
        /// </summary>
        IEnumerable<Dispositivos> Obter();

        /// <summary>
        /// Obtém um dispositivo pelo seu identificador.
        /// </summary>
        Dispositivos Obter(int id);

        /// <summary>
        /// Obtém um dispositivo pelo seu serial.
        /// </summary>
        Dispositivos Obter(string serial);
    }
}
