/*
 * Describes a table-of-contents model header. Its ModelSummuryItem list comes from the embedded
 * collection declared in ModelSummaryHeaderModel, which looks up items through their
 * IdentifiantPere index. GetFromModelSummuryItem picks one entry by an identifiantPere string.
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Bratania.Services.Archives.Model.Main;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// Un modèle de table des matières.
	/// </summary>
	public interface IModelSummaryHeader : UbiTransactable, IArchivesTransactable
	{
		string Identifiant { get; set; }
		string Name { get; set; }
		SummaryHeaderType TypeHeader { get; set; }
		string CodeApplication { get; set; }
		string Version { get; set; }
		string DateCreation { get; set; }
		string SubName { get; set; }
		TypePeriode TypePeriod { get; set; }
		UbiList<IModelSummaryItem> ModelSummuryItem { get; }
		IModelSummaryItem GetFromModelSummuryItem(string identifiantPere);
	}
}
