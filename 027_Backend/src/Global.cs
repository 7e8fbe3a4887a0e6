using System;
using System.Globalization;
using Bratania.Products.Welvirix;
using Bratania.Services.Archives.Bizlog.Main;
using Bratania.Services.Archives.Model.Archive;
using Bratania.Services.Declarations.Bizlog.Declaration;
using Bratania.Shell.Bizlog.Services;
using Valdaza.Kernel.Core.Server;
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
        }
    }
}
