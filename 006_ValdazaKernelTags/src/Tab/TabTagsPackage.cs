using Valdera.Kernel.Meta;

#region Valdaza specific
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Resource;
#endregion

namespace Valdaza.Kernel.Tags.Tab
{
	public class TabTagsPackage
	{
		public static void Init(){
			ValdazaWorld world = ValdazaServer.Server.World;
 
			// Aliases bind the prefixed tag names to the factories so markup using them resolves
			// to these classes.
			world.AddAlias (ValdazaTabPageCol      	.FACTORY, "valdaza-tab:col");
			world.AddAlias (ValdazaTabPage      	.FACTORY, "valdaza-tab:page");
		}
	}
}
