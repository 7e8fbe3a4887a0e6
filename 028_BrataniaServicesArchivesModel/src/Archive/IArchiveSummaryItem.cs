/*
 * Describes one file of an archive: its names, its state, the table-of-contents model entry it
 * sits under and its owning IArchive. Its operations apply a stylesheet to an XML file, write the
 * item into an XmlDocument under a head element, change its ItemState, and duplicate it under a
 * new identifiant.
 */
using System;
using System.Xml;
using Valdera.Kernel.Meta;
using Bratania.Services.Archives.Model.Main;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// Un fichier d'une archive, rangé sous un élément de sa table des matières.
	/// </summary>
	public interface IArchiveSummaryItem : UbiTransactable, IArchivesTransactable
	{
		string Identifiant { get; set; }
		string CheckFile { get; set; }
		string FileName { get; set; }
		string IdentifiantArchive { get; set; }
		string Label { get; set; }
		string ModelSummary { get; set; }
		string IdentifiantModelItemToc { get; set; }
		ArchiveItem ItemState { get; set; }
		IArchive Archive { get; set; }
		string fileWithoutPath { get; }
		void ModifyXmlFileWithStyleSheetFile(string xmlFile, string xmlStyleSheetFile, string xmlStyleSheetPath);
		void BuildItemArchiveInXmlDoc(XmlDocument document, XmlElement eltHead, bool filesContents);
		void ChangeState(ArchiveItem state);
		IArchiveSummaryItem DuplicateItem(string identifiant);
	}
}
