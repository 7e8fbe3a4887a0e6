/*
 * Exercises the engine's administration paths against one running web application that the test
 * class shares. AdminWebFixture writes a master with a home page and a classic theme, then starts
 * the server with a web.config patched for those paths. AdminProbeServlet exposes engine calls,
 * and the tests reach them and the debug console over plain HTTP. Every probe resolves its site
 * from the request's site name, so site1 and site2 keep separate sessions and themes. The console
 * test rewrites the master's main file, and later tests in the class see that change.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using netDumbster.smtp;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Style;
using Valdera.Kernel.Http;
using Xunit;

namespace Backend.Tests
{
    // The web application started by the IIS stand-in (as WebStartTests start it) from a copy whose web.config sets the
    // maintenance mode, the engine counters, a master of tag files the fixture writes (site pages go to it) and maps
    // *.probe to AdminProbeServlet; its archives agent and its SMTP server (mailSettings) get ports of their own.
    public sealed class AdminWebFixture : IDisposable
    {
        /// <summary>
        /// Public so the mail test can start its SMTP receiver on the very port that the web.config
        /// rewrite points the application at.
        /// </summary>
        public const int SmtpPort = 2528;
        /// <summary>
        /// The directory that the master key "demo" maps to. Tests rewrite its main file to make
        /// the engine reload it.
        /// </summary>
        public readonly string Master;
        public readonly WebHost.Server Server;
        /// <summary>
        /// Temporary root that holds the master and the application copy. Dispose deletes it whole.
        /// </summary>
        private readonly string _dir;

        public AdminWebFixture()
        {
            // A fresh GUID-named directory per fixture keeps separate runs from sharing files.
            _dir = Path.Combine(Path.GetTempPath(), "admin-" + Guid.NewGuid().ToString("N"));
            Master = Path.Combine(_dir, "demo");
            // Master layout is _valdaza_<key>/Resources for main.valdaza, which has the single
            // page home, and Themes/Resources/classic/default for the theme the theme test copies.
            Directory.CreateDirectory(Path.Combine(Master, "_valdaza_demo", "Resources"));
            File.WriteAllText(Path.Combine(Master, "_valdaza_demo", "Resources", "main.valdaza"), "<resources><page name='home' title='Accueil'/></resources>");
            Directory.CreateDirectory(Path.Combine(Master, "_valdaza_demo", "Themes", "Resources", "classic", "default"));
            File.WriteAllText(Path.Combine(Master, "_valdaza_demo", "Themes", "Resources", "classic", "default", "theme.valdaza"), "<resources/>");
            // Each Replace edits the config text and leaves it unchanged if the searched text is
            // absent. The ValdazaMaster.demo value is the master directory, the main file and the
            // virtual path, separated by semicolons.
            Server = WebAppFixture.Start(_dir, config => config
                .Replace("<appSettings>", "<appSettings>\n    <add key=\"Archives.RemotingPort\" value=\"58156\" />"
                    + "\n    <add key=\"Valdaza.IsMaintenanceMode\" value=\"true\" />\n    <add key=\"Valdaza.CountersEnabled\" value=\"true\" />"
                    + "\n    <add key=\"Valdaza.MasterKey\" value=\"demo\" />\n    <add key=\"ValdazaMaster.demo\" value=\"" + Master + ";main.valdaza;/sgxdemo/\" />")
                .Replace("port=\"2525\"", "port=\"" + SmtpPort + "\"")
                .Replace("<httpHandlers>", "<httpHandlers>\n      <add verb=\"*\" path=\"*.probe\" type=\"Backend.Tests.AdminProbeServlet, Backend.Tests\" />"));
        }

        public void Dispose()
        {
            // The server goes first so its files are released before the directory is deleted. An
            // IOException from the delete is swallowed so teardown cannot fail a run.
            Server.Dispose();
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Pages of the running server that the engine's own handlers don't offer without rendering: "session" starts the
    /// engine session of the request as the page handler does before it renders, and answers its key; "themes" copies
    /// a master theme into the site under a new name (its files, and its settings through ValdazaThemeManager), then
    /// answers the site's themes and the copy's settings; "mail" mails the home page from the request's session (as a
    /// page's script does) and answers the session's error message.
    /// </summary>
    public class AdminProbeServlet : UbiServlet
    {
        public AdminProbeServlet()
        {
            // The objects are not kept here. Each one gets this servlet and its key, and the test
            // URLs session.probe, themes.probe and mail.probe match those keys.
            new Probe(this, "session");
            new Probe(this, "themes");
            new Probe(this, "mail");
        }

        private class Probe : Handler
        {
            public Probe(UbiServlet servlet, string key) : base(servlet, key) { }

            public override void Process(UbiHttpContext httpCx)
            {
                ValdazaServer server = ValdazaServer.Server;
                // The site is initialised from the master key configured for its name before any
                // key is handled, so sessions and themes always have a site to belong to.
                ValdazaSite site = server.InitSite(Servlet.GetValdazaMasterKey(httpCx.SiteName), httpCx.SiteName);
                if (Key != "themes")
                {
                    // The capabilities read from the user agent decide whether a new session is
                    // flagged as a spider's. A session is created only when the request has none.
                    var caps = new DeviceCaps();
                    caps.LoadCapabilities(httpCx.UserAgent);
                    if (httpCx.Session == null)
                        httpCx.CreateSession(this, caps, httpCx.SiteName, caps.IsSpider);
                    // Wraps the context in a connector so the engine returns its session for this
                    // HTTP session.
                    ValdazaSession session = server.GetSession(new ValdazaHttpConnector(httpCx));
                    if (Key == "session")
                    {
                        httpCx.Write(session.Key);
                        return;
                    }
                    // Mailing runs on the server's current session, so it is set just for this
                    // call and removed after it. The two null arguments and "News" are passed as
                    // they stand, and "home" is the page mailed.
                    server.Session = session;
                    server.ProcessMailRequest(httpCx.StringArg("from"), httpCx.StringArg("to"), null, null, "News", "home");
                    server.RemoveSession();
                    // The mail test looks for its invalid-address text in this message.
                    httpCx.Write(session.ErrorMessage);
                    return;
                }
                string from = httpCx.StringArg("from"), name = httpCx.StringArg("name");
                string source = Path.Combine(ValdazaThemeManager.GetMasterThemesDir(site), "Resources", from, "default");
                string target = Path.Combine(ValdazaThemeManager.GetSiteThemesDir(site), "Resources", name, "default");
                // CreateDirectory does nothing if the directory exists, and Copy overwrites, so
                // repeating a copy under the same name still succeeds.
                Directory.CreateDirectory(target);
                foreach (string file in Directory.GetFiles(source))
                    File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
                ValdazaThemeManager.CreateThemeSettings(site, name, "default", from, "default");
                // Three space-separated parts: all themes sorted, the site's themes, and the
                // copy's settings. For from=classic and name=mine this gives "classic,mine mine
                // classic,default". A name containing a space would shift the parts.
                httpCx.Write(string.Join(",", ValdazaThemeManager.GetAllThemes(site).Cast<string>().OrderBy(t => t))
                    + " " + string.Join(",", ValdazaThemeManager.GetSiteThemes(site).Cast<string>())
                    + " " + string.Join(",", ValdazaThemeManager.GetThemeSettings(site, name, "default")));
            }
        }
    }

    public class ValdazaAdminTests : IClassFixture<AdminWebFixture>
    {
        private readonly AdminWebFixture _web;

        public ValdazaAdminTests(AdminWebFixture web) { _web = web; }

        private string _get(string path, CookieContainer cookies)
        {
            // GetResponse throws a WebException on an error status, so a failing page fails the
            // test here.
            var request = (HttpWebRequest)WebRequest.Create(_web.Server.Root + path);
            // A null container keeps no cookies, so every console call comes as a new client.
            request.CookieContainer = cookies;
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private string _console(string module)
        {
            // The module argument selects which view of the debug console page answers.
            return _get("site1/debugsgx.asp?__valdaza_module=" + module, null);
        }

        [Fact]
        public void Console_ListsTheSiteAndItsSessions_AndReloadsTheMaster()
        {
            var cookies = new CookieContainer();
            // The session key ends with the site's name, as the next assertion checks.
            string session = _get("site1/session.probe", cookies);
            Assert.EndsWith("_site1", session);

            // Each console view is checked only for a marker, not for its full text.
            Assert.Contains("Site site1 master=demo", _console("SITE"));
            Assert.Contains("Session " + session + " site=site1", _console("SESSION"));
            Assert.Contains(session, _console("SESSIONSHORT"));
            Assert.Contains("Site site1", _console("DCOUNT"));
            Assert.Contains("home", _console("RM"));
            Assert.Contains("home", _console("CK"));
            Assert.Contains("Managed : ", _console("MEM"));

            // the master's main file changes; cleaning the master reloads it, and drops its sites' sessions
            File.WriteAllText(Path.Combine(_web.Master, "_valdaza_demo", "Resources", "main.valdaza"), "<resources><page name='home' title='Accueil'/><page name='news' title='News'/></resources>");
            _console("CLEANM");
            // The RM listing now holds the added news page, which shows the reload took place.
            Assert.Contains("news", _console("RM"));
            Assert.DoesNotContain(session, _console("SESSION"));
        }

        [Fact]
        public void Mail_ToAnAddressThatIsNone_TellsTheSenderThroughTheSmtpServerOfTheSettings()
        {
            // The receiver starts before the request so the notice sent to the sender is caught.
            // The using block stops it.
            using (SimpleSmtpServer smtp = SimpleSmtpServer.Start(AdminWebFixture.SmtpPort))
            {
                // %20 decodes to spaces, so the recipient arrives as "not an address".
                string error = _get("site1/mail.probe?from=editor@backend.example&to=not%20an%20address", null);

                Assert.Contains("Invalid e-mail address", error);
                // Polls at most 50 times at 100 ms, about five seconds, and stops as soon as one
                // mail arrives.
                for (int i = 0; i < 50 && smtp.ReceivedEmailCount == 0; i++)
                    System.Threading.Thread.Sleep(100);
                // Assert.Single fails on zero mails as well as on more than one.
                SmtpMessage mail = Assert.Single(smtp.ReceivedEmail);
                Assert.Equal("editor@backend.example", mail.ToAddresses.Single().Address);
                Assert.Contains("not an address", mail.MessageParts[0].BodyData);
            }
        }

        [Fact]
        public void Theme_CopiedUnderANewName_IsListedWithItsOrigin()
        {
            // Splits the probe's answer into its three parts.
            string[] answer = _get("site2/themes.probe?from=classic&name=mine", null).Split(' ');

            Assert.Equal("classic,mine", answer[0]);
            Assert.Equal("mine", answer[1]);
            Assert.Equal("classic,default", answer[2]);
        }
    }
}
