/*
 * Device kinds, each carrying a Description text that GetDescription returns.
 */
using System.ComponentModel;

namespace ObroLor.Backoffice.Business.Enums
{
    /// <summary>
    /// Tipo de dispositivo.
    /// </summary>
    public enum DispositivoTipo
    {
        /// <summary>
        /// Values start at 1, so zero matches no member and GetDescription returns "0".
        /// </summary>
        [Description("ATM")]
        ATM = 1,

        [Description("POS")]
        POS = 2
    }
}
