using System.ComponentModel;

namespace ObroLor.Backoffice.Business.Enums
{
    /// <summary>
    /// Integrador TEF usado pelo dispositivo.
    /// </summary>
    public enum IntegradorTEF
    {
        [Description("Nenhum")]
        Nenhum = 0,

        [Description("SiTef")]
        SiTef = 1,

        [Description("PayGo")]
        PayGo = 2
    }
}
