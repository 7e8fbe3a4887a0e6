namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// L'état d'un fichier d'une archive.
	/// </summary>
	public enum ArchiveItem
	{
		Aucun,
		Grave,
		Erreur
	}
}
