/*
 * Registers dictionary support on the shared server instance: Init adds a compile-context extender
 * under the key "dico" and gives the dictionary and entry factories alias names in the server's
 * world.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Tags.Dictionaries.Helpers;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Server;

namespace Valdaza.Kernel.Tags.Dictionaries {
	public class DictionariesTagsPackage {
		public static void Init() {
			ValdazaServer server = ValdazaServer.Server;
			ValdazaWorld world = server.World;
			server.RegisterCompileContextExtenders("dico", new DicoCompileContextExtender());

			world.AddAlias(ValdazaDictionary.FACTORY, "dictionary");
			world.AddAlias(ValdazaEntry.FACTORY, "valdaza-dictionary:entry");
		}
	}
}
