/*
 * Lists what an archive exposes: its period, company, status and table-of-contents fields, its
 * summary items and model header, and the operations to transfer it, change its state, duplicate
 * it or retag its folder. Each operation has a counterpart in IArchivesRemoteService that takes
 * the archive's remote key.
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Bratania.Services.Archives.Model.Main;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// Une archive : ses périodes, sa société, son état, sa table des matières et ses fichiers.
	/// </summary>
	public interface IArchive : UbiTransactable, IArchivesTransactable
	{
		string SourceData { get; set; }
		string StatusLabel { get; set; }
		string PeriodBegin { get; set; }
		string PeriodeEnd { get; set; }
		string Identifiant { get; set; }
		string Commentaire { get; set; }
		string SourceArchive { get; set; }
		string TargetArchive { get; set; }
		ArchiveState Status { get; set; }
		string IdFromOther { get; set; }
		string SerialNumber { get; set; }
		string CodeApp { get; set; }
		string FileTableOfContents { get; set; }
		string IdentifiantModelToc { get; set; }
		string Societe { get; set; }
		TypePeriode TypePeriod { get; set; }
		string FileSave { get; set; }
		bool IsArchive { get; set; }
		string Version { get; set; }
		UbiTimestamp CreationStamp { get; set; }
		UbiTimestamp ModificationStamp { get; set; }
		string Siret { get; set; }
		UbiList<IArchiveSummaryItem> ArchiveSummuryItem { get; }
		/// <summary>
		/// Takes an identifiantArchive string and returns one IArchiveSummaryItem, the element type
		/// of the ArchiveSummuryItem list above.
		/// </summary>
		IArchiveSummaryItem GetFromArchiveSummuryItem(string identifiantArchive);
		IModelSummaryHeader ModelSummuryHeader { get; set; }
		bool Transferer(string strName);
		/// <summary>
		/// Status is the ArchiveState enum while StatusLabel is text. This call takes a state and a
		/// label together, along with dest and gravure.
		/// </summary>
		void ChangeStateArchive(ArchiveState state, string label, string dest, bool gravure);
		IArchive Duplicate();
		IArchive UpdateArchiveFolderTag(string tag);
	}
}
