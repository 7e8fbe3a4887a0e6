using System;
using Valdaza.Kernel.Core.Server;
using Valdera.Kernel.Http;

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
            // Creating the page server registers its application filter (ValdazaHttpApplicationFilter).
            ValdazaServer server = ValdazaServer.Server;
        }
    }
}
