using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tools.Error;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.List
{
	public class ListTagsPackage 
	{
        /// <summary>
        /// Registers the list tag factories under their tag names, including the plain "list" alias
        /// for ValdazaList.
        /// </summary>
        public static void Init()
        {
            ValdazaWorld sysroot = ValdazaServer.Server.World;

            sysroot.AddAlias(ValdazaCell.FACTORY, "valdaza-list:cell");
            sysroot.AddAlias(ValdazaColumn.FACTORY, "valdaza-list:column");
            sysroot.AddAlias(ValdazaItem.FACTORY, "valdaza-list:item");
            sysroot.AddAlias(ValdazaList.FACTORY, "list");
        }
    }
}
