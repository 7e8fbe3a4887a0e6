namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// Le type d'un modèle de table des matières.
	/// </summary>
	public enum SummaryHeaderType
	{
		PageDeGarde
	}
}
