using System.ComponentModel;

namespace EtiqPro.Common.Dto
{
    /// <summary>
    /// Type de la valeur d'un paramètre de requête
    /// </summary>
    public enum ParameterType
    {
        [Description("Texte")]
        TypeString,
        [Description("Entier")]
        TypeInteger,
        [Description("Décimal")]
        TypeDecimal,
        [Description("Date")]
        TypeDate,
        [Description("Oui/Non")]
        TypeBool
    }
}
