namespace Valdaza.Kernel.Tags.Menu
{
	using Valdaza.Kernel.Core.Server;
	using Valdera.Kernel.Meta;

	/// <summary>
	/// Registers the menu tag factories with the server world.
	/// </summary>
	public class	MenuTagsPackage
	{
		public static void Init()
		{
			ValdazaWorld world = ValdazaServer.Server.World;

			// Both names resolve to the same factories that are declared in ValdazaMenu and ValdazaOption.
			world.AddAlias(ValdazaMenu.FACTORY, "menu");
			world.AddAlias(ValdazaOption.FACTORY, "valdaza-menu:option");
		}
}

}
