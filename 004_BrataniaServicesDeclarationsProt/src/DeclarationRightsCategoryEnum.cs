/*
 * Splits declaration rights into two categories: EdiSocial (0) and EdiFiscal (1).
 */
using System.Xml.Serialization;


namespace Bratania.Services.Declarations.Protocol
{
    public enum DeclarationRightsCategoryEnum
    {
        EdiSocial,
        EdiFiscal
    }
}
