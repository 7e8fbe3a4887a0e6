/*
 * Describes one item of a table-of-contents model as a persisted object of the archives world,
 * with its own identifier, label, file name, parent identifier and model header.
 */
using System;
using Valdera.Kernel.Meta;
using Bratania.Services.Archives.Model.Main;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// Un élément d'un modèle de table des matières.
	/// </summary>
	public interface IModelSummaryItem : UbiTransactable, IArchivesTransactable
	{
		string ModelSummary { get; set; }
		string Identifiant { get; set; }
		string Label { get; set; }
		string FileName { get; set; }
		string IdentifiantPere { get; set; }
		bool IsModify { get; set; }
		IModelSummaryHeader ModelSummuryHeader { get; set; }
	}
}
