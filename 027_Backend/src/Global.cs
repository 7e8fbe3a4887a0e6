using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Web;
using Bratania.Products.Welvirix;
using Bratania.Services.Archives.Bizlog.Main;
using Bratania.Services.Archives.Model.Archive;
using Bratania.Services.Declarations.Bizlog.Declaration;
using Bratania.Shell.Bizlog.Services;
using PdfOutput;
using Valdaza.Kernel.Aspx.Render;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags;
using Valdaza.Kernel.Tags.Publications.Bd;
using Valdera.Kernel.Http;
using Valdera.Kernel.Sql.Drivers;
using Valdera.Kernel.Sql.Drivers.SqlServerCE;

namespace Backend
{
    /// <summary>
    /// The web application (Backend/Global.asax): the program's start. The web.config maps the
    /// engine's file requests (ValdazaFileHandler.axd) to FileHandler and its pages (*.asp) to
    /// UbiServlet.
    /// </summary>
    public class Global : UbiHttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            // The SQL Server Compact driver (005), a plug-in the data layer reaches through the drivers manager.
            SbfSqlDriversManager.Instance.SqlServerCE = new SbfDriverForSqlServerCE();
            // Creating the page server registers its application filter (ValdazaHttpApplicationFilter).
            ValdazaServer server = ValdazaServer.Server;
            // The installed product's capabilities (020 Welvirix), which the services read.
            ServiceCapabilities.Instance = ArchiveCapabilities.Instance = new BrataniaWelvirixServiceCapabilities();
            DeclarationCapabilities.Instance = new BrataniaWelvirixDeclarationCapabilities();
            // The archives data layer (001): its database (Archives.DatabaseUrl in web.config), its tables created or upgraded.
            ArchivesCacheContainer.Container.Initialize();
            // The archives served over .NET Remoting to the other processes of this machine (Archives.RemotingPort, 8151 by default),
            // on threads of the French culture their dates are written in.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo("fr-FR");
            ArchivesRemoteAgent.Initialize();
            // The page engine's tag set (006), the masters (tag repositories) named in appSettings, then the end of the engine's start.
            AllTagsPackage.Init();
            RegisterMasters(server, ConfigurationManager.AppSettings, HttpRuntime.AppDomainAppPath);
            // The html output device (026), which renders the pages, and the pages (*.asp, web.config) handed to the engine.
            server.RenderEngine.RegisterOutputPackage(new ValdazaOutputFactory("html", typeof(HtmlRenderingContext).Namespace, "Html"));
            // Its device layout: the zones of a layout resource of type "zonelayout".
            server.RenderEngine.InitDeviceLayout("zone", "html");
            server.AddDefaultHandler(new UbiServlet());
            // The internal web server when the settings give its port: the pages of the master Valdaza.MasterKey as PDFs (stubs/PdfOutput).
            if (ConfigurationManager.AppSettings["Valdaza.WebServerPort"] != null)
            {
                string masterKey = ConfigurationManager.AppSettings["Valdaza.MasterKey"];
                server.RenderEngine.RegisterOutputPackage(new ValdazaOutputFactory("pdf", typeof(PdfRenderingContext).Namespace, "Pdf"));
                server.StartInternalWebServer(masterKey, server.GetResourceManager(masterKey).FileManager.GetRegisterLocalPath("main") + "\\Upload\\_valdaza_" + masterKey);
            }
            server.EndInit();
            // The admin console (debugsgx.asp) when the settings ask for maintenance mode (Valdaza.IsMaintenanceMode).
            server.AddDebugHandler(new UbiServlet());
            // The publication store (006 Publications/Bd) on the classes the tags registered: its database (ValdazaPublications.DatabaseUrl in web.config).
            ValdazaPublicationCacheContainer.Container.Initialize();
        }

        /// <summary>
        /// Registers each master named in the settings: "ValdazaMaster.&lt;masterKey&gt;" =
        /// "folder;main file;URL base", the folder taken from the application's folder when relative.
        /// </summary>
        public static void RegisterMasters(ValdazaServer server, NameValueCollection settings, string appPath)
        {
            foreach (string key in settings.AllKeys)
            {
                if (key.StartsWith("ValdazaMaster."))
                {
                    string[] master = settings[key].Split(';');
                    server.Register(Path.Combine(appPath, master[0].Trim()), master[2].Trim(), master[1].Trim(), key.Substring("ValdazaMaster.".Length), null);
                }
            }
        }
    }
}
