using System.Xml.Serialization;

namespace Bratania.Services.Declarations.Protocol
{
    /// <summary>
    /// Format du document (fichier) de déclaration à soumettre.
    /// </summary>
	public enum DocumentFormatEnum
	{
		/// <summary>
		/// Xml = 0 is the default, so a DeclarationInfo whose format is never set reports Xml.
		/// </summary>
		Xml,
		ZipXml,
		Edi,
		ZipEdi
	}
}
