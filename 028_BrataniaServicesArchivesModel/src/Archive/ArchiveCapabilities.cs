namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// Ce que le produit installé dit du service des archives : le code de sa société, qui doit
	/// être l'une des valeurs que le portail accepte, et le nom du portail qui autorise les
	/// archives. Le produit le donne au démarrage (Instance).
	/// </summary>
	public interface IArchiveCapabilities
	{
		Bratania.Shell.Kernel.ServiceOpCoCodeEnum OpCoCode { get; }
		string AuthorizationPortalName { get; }
	}

	/// <summary>
	/// Le porteur des capacités du produit pour les archives.
	/// </summary>
	public static class ArchiveCapabilities
	{
		public static IArchiveCapabilities Instance { get; set; }
	}
}
