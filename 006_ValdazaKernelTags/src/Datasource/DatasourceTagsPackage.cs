/*
 * Registers the two datasource tag factories with the server's world under aliases, so tags named
 * "datasourceext" and "datasource" resolve to ValdazaDatasourceext and ValdazaXmlDatasource.
 */
using Valdera.Kernel.Core;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags.Datasource;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Datasource
{
	/// <summary>
	/// DatasourceTagsPackage. 
	/// </summary>
	public class DatasourceTagsPackage
	{
		//add factories to the engine
		public static void Init()
		{
			ValdazaWorld world = ValdazaServer.Server.World;

			world.AddAlias(ValdazaDatasourceext.FACTORY, "datasourceext");
			world.AddAlias(ValdazaXmlDatasource.FACTORY, "datasource");			

		}

	}
}
