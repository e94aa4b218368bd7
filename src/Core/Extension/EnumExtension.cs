using System;
using System.ComponentModel;
using System.Reflection;

namespace ObroLor.Backoffice.Core.Extension
{
    /// <summary>
    /// Extensões para enumerações.
    /// </summary>
    public static class EnumExtension
    {
        /// <summary>
        /// Obtém o texto do atributo Description do valor, ou o nome do valor quando não há atributo.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            FieldInfo campo = value.GetType().GetField(value.ToString());
            DescriptionAttribute descricao = campo?.GetCustomAttribute<DescriptionAttribute>();
            return descricao != null ? descricao.Description : value.ToString();
        }
    }
}
