namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// La période d'une archive ; le nom de chaque membre est aussi le type de période d'un modèle
	/// standard du portail (StandardSummary.PeriodType).
	/// </summary>
	public enum TypePeriode
	{
		Annuel,
		Mensualise,
		Periodique
	}
}
