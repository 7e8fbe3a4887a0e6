using System.Collections.Specialized;
using System.IO;
using Valdaza.Kernel.Aspx.Render;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Debuger;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags;

namespace Backend
{
    /// <summary>
    /// The console start of the page engine's typed-command connectors:
    /// ValdazaConsole.exe debug|fake masterKey "folder;main file;URL base" [site]
    /// registers the master as the web start does (Global.RegisterMasters) with the html output
    /// device, then runs Go on the connector the first argument names (debug: ValdazaDebugConnector,
    /// fake: ValdazaFakeHttpConnector) for the site (site1 by default): each page it renders is
    /// written to its output file, in the site's folder.
    /// </summary>
    public static class ValdazaConsole
    {
        public static void Main(string[] args)
        {
            string masterKey = args[1];
            string site = args.Length > 3 ? args[3] : "site1";
            ValdazaServer server = ValdazaServer.Server;
            AllTagsPackage.Init();
            Global.RegisterMasters(server, new NameValueCollection { { "ValdazaMaster." + masterKey, args[2] } }, Directory.GetCurrentDirectory());
            server.RenderEngine.RegisterOutputPackage(new ValdazaOutputFactory("html", typeof(HtmlRenderingContext).Namespace, "Html"));
            server.EndInit();
            if (args[0] == "debug")
                new ValdazaDebugConnector("", site).Go(masterKey);
            else
                new ValdazaFakeHttpConnector("", site).Go(masterKey);
        }
    }
}
