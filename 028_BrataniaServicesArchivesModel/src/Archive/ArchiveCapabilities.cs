using Bratania.Shell.Model.Services;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// Ce que le produit installé dit du service des archives (le code de sa société, le nom du
	/// portail qui autorise les archives) : ses capacités, qu'il donne au démarrage.
	/// </summary>
	public static class ArchiveCapabilities
	{
		public static BrataniaServiceCapabilities Instance { get; set; }
	}
}
