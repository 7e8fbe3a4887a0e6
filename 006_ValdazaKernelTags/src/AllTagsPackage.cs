/*
 * Registers every tag sub-package with the server in one pass: each package's static Init runs in
 * turn. Once all of them have run, the server's compile-context extender definition is ended.
 */
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tags.Tab;
using Valdaza.Kernel.Tags.Style;



namespace Valdaza.Kernel.Tags
{
	public class AllTagsPackage
	{
	
		public static void Init(){
		    ValdazaServer server = ValdazaServer.Server;
			Datasource.DatasourceTagsPackage.Init();
			Dictionaries.DictionariesTagsPackage.Init();
			LayoutV2.LayoutV2TagsPackage.Init();
			List.ListTagsPackage.Init();
			Menu.MenuTagsPackage.Init();
			Progs.ProgsTagsPackage.Init();
			Publications.PublicationsTagsPackage.Init();
			Render.RenderTagsPackage.Init();
			Script.ScriptTagsPackage.Init();
			Style.StyleTagsPackage.Init();
			Tab.TabTagsPackage.Init();
			
			// This runs only after every sub-package Init above has returned.
			server.EndCompileContextExtenderDefinition();
		}
	}
}
