/*
 * Startup registration for the publication tags. It checks the abstract item factory, maps each
 * concrete tag factory to its qualified name in the server world, and creates the store's manager
 * factory on first use.
 */
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags.Publications.Bd;

namespace Valdaza.Kernel.Tags.Publications
{
	public class PublicationsTagsPackage
	{
		public static void Init()
		{
			ValdazaWorld world = ValdazaServer.Server.World;

			ValdazaPublicationItem.FACTORY.Verify();
			world.AddAlias(ValdazaFrame.FACTORY, "valdaza-publication:frame");
			world.AddAlias(ValdazaFramecontent.FACTORY, "valdaza-publication:frameContent");
			world.AddAlias(ValdazaGroup.FACTORY, "valdaza-publication:group");
			world.AddAlias(ValdazaHeading.FACTORY, "valdaza-publication:heading");
			world.AddAlias(ValdazaPaper.FACTORY, "valdaza-publication:paper");
			// The publication tag is registered without the "valdaza-publication:" prefix.
			world.AddAlias(ValdazaPublication.FACTORY, "publication");
			// The publication store's classes (Bd), once; ValdazaPublicationCacheContainer keeps them in its database.
			if (PublicationManagerFactory == null)
			{
				// A second Init call repeats the Verify and alias calls but keeps the manager
				// factory built the first time.
				PublicationManagerFactory = new ValdazaPublicationManagerObject.Factory(world);
			}
		}

		public static ValdazaPublicationManagerObject.Factory PublicationManagerFactory { get; private set; }
	}
}
