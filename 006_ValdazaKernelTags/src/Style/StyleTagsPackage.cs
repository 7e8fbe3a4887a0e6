/*
 * Sets up the style tags on the running server: it verifies the container resource factory,
 * registers two engine extenders by name and binds tag names to element factories.
 * ValdazaServer.Server must exist before Init runs.
 */
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags.Style.Helpers;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Tags.Style
{
    /// <summary>
    /// Style tags cartridge
    /// </summary>
    public class StyleTagsPackage
    {
        public static void Init()
        {
            var _valdazaWorld = ValdazaServer.Server.World;
            var _valdazaServer = ValdazaServer.Server;

            ValdazaStyleContainerResource.FACTORY.Verify();

            // "StyleContext" builds a style context per rendering context, and
            // "DeviceStyleManager" gets a StyleManager from the session device's output package.
            _valdazaServer.RegisterEngineExtender("StyleContext", new ValdazaStyleContext.Factory());
            _valdazaServer.RegisterEngineExtender("DeviceStyleManager", new IStyleExtender.Factory());

            // Tag names are bound to element factories here, so "style" resolves to ValdazaStyle.
            _valdazaWorld.AddAlias(ValdazaCssElement.FACTORY, "valdaza-style:cssElement");
            _valdazaWorld.AddAlias(ValdazaStyle.FACTORY, "style");
            _valdazaWorld.AddAlias(ValdazaStyleElement.FACTORY, "valdaza-style:styleElement");
        }
    }
}
