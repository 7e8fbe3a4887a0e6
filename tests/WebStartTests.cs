/*
 * Integration tests that run the web application from a throwaway copy served on a loopback port,
 * then call it over HTTP. The fixture builds that copy once for the test class: it copies
 * Global.asax, rewrites web.config to register the probe handler, copies the build's assemblies
 * into bin and starts the server. Dispose stops the server and deletes the folder. Tests reach the
 * server through _get, which returns error responses instead of throwing, and _body, which reads
 * and closes each response. Files written to the fixture's files folder are shared by every test
 * in the class.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Valdera.Kernel.Http;
using Xunit;

namespace Backend.Tests
{
    // The web application (Backend/: Global.asax, web.config) served by the IIS stand-in (stubs/WebHost)
    // from a copy whose bin/ gets the build output (Backend.dll and its dependencies, WebHost.exe).
    // The copy's web.config also maps *.probe to SessionProbeServlet, a page that shows its session.
    public sealed class WebAppFixture : IDisposable
    {
        public readonly string Files;
        public readonly WebHost.Server Server;
        private readonly string _dir;

        public WebAppFixture()
        {
            // A fresh GUID-named folder keeps fixtures and earlier runs from colliding; files
            // holds inputs for the file handler, and Start creates app beside it.
            _dir = Path.Combine(Path.GetTempPath(), "webstart-" + Guid.NewGuid().ToString("N"));
            Files = Directory.CreateDirectory(Path.Combine(_dir, "files")).FullName;
            // The edit puts the probe mapping right after the opening httpHandlers tag; without
            // that tag Replace leaves the config unchanged and .probe requests would not reach the
            // probe.
            Server = Start(_dir, config => config
                .Replace("<httpHandlers>", "<httpHandlers>\n      <add verb=\"*\" path=\"*.probe\" type=\"Backend.Tests.SessionProbeServlet, Backend.Tests\" />"));
        }

        // The repository's folder, above the build output.
        public static string Repo
        {
            get
            {
                string repo = AppContext.BaseDirectory;
                // Walks upward until a folder holds Backend.csproj; with none above,
                // GetDirectoryName eventually yields null and Path.Combine throws.
                while (!File.Exists(Path.Combine(repo, "Backend.csproj")))
                    repo = Path.GetDirectoryName(repo.TrimEnd('/'));
                return repo;
            }
        }

        // Starts the IIS stand-in on a free port, on a copy in dir/app: Backend's Global.asax, its web.config as edit
        // changes it, the build output in bin/.
        public static WebHost.Server Start(string dir, Func<string, string> edit)
        {
            string app = Path.Combine(dir, "app");
            Directory.CreateDirectory(Path.Combine(app, "bin"));
            // File.Copy without overwrite throws if the target exists, so each dir passed in must
            // be new.
            File.Copy(Path.Combine(Repo, "Backend", "Global.asax"), Path.Combine(app, "Global.asax"));
            File.WriteAllText(Path.Combine(app, "web.config"), edit(File.ReadAllText(Path.Combine(Repo, "Backend", "web.config"))));
            // Only .dll and .exe files are copied, which puts Backend.dll, the host and this test
            // assembly (holding SessionProbeServlet) into bin.
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory))
                if (file.EndsWith(".dll") || file.EndsWith(".exe"))
                    File.Copy(file, Path.Combine(app, "bin", Path.GetFileName(file)));
            return new WebHost.Server(FreePort(), app, "/sgxdemo");
        }

        public static int FreePort()
        {
            // Port 0 lets the OS choose a free port, which is read back and released so the server
            // can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            // The server goes first, so the folder is no longer served when the recursive delete
            // removes app and files together.
            Server.Dispose();
            Directory.Delete(_dir, true);
        }
    }

    /// <summary>
    /// A page of the probe servlet ("session" handler): starts the kernel session of the request when
    /// there is none, counts the requests in its site's context and answers "key site count".
    /// </summary>
    public class SessionProbeServlet : UbiServlet
    {
        public SessionProbeServlet()
        {
            // The handler is created only for its constructor's effect; the instance itself is not
            // kept here.
            new SessionHandler(this);
        }

        private class SessionHandler : Handler
        {
            public SessionHandler(UbiServlet servlet) : base(servlet, "session") { }

            public override void Process(UbiHttpContext httpCx)
            {
                // An existing session is reused; otherwise one is created for the request's site,
                // so a client without a cookie starts one.
                UbiHttpSession session = httpCx.Session ?? httpCx.CreateSession(this, new DeviceCaps(), httpCx.SiteName, false);
                UbiHttpSession.Context context = session.GetContext(httpCx.SiteName);
                // The count lives in the per-site context: a missing value reads as null and
                // becomes 1, then 2 on the next request of the same session.
                context["count"] = ((int?)context["count"] ?? 0) + 1;
                // Replies with key, site and count separated by spaces, e.g. "<key> site1 2",
                // which the session test splits.
                httpCx.Write(httpCx.SessionKey + " " + httpCx.SiteName + " " + context["count"]);
            }
        }
    }

    public class WebStartTests : IClassFixture<WebAppFixture>
    {
        private readonly WebAppFixture _web;

        public WebStartTests(WebAppFixture web) { _web = web; }

        private HttpWebResponse _get(string path, CookieContainer cookies)
        {
            var request = (HttpWebRequest)WebRequest.Create(_web.Server.Root + path);
            // A null container, as _getMapped passes, sends no cookies; a shared container carries
            // the session cookie from one call to the next.
            request.CookieContainer = cookies;
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // Statuses such as 404 raise WebException, so its response is returned for the
                // test to check; failures without a response still throw.
                return (HttpWebResponse)ex.Response;
            }
        }

        private static byte[] _body(HttpWebResponse response)
        {
            // Disposing here frees the connection, so every response goes through _body, even when
            // its bytes are not needed.
            using (response)
            using (var body = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(body);
                return body.ToArray();
            }
        }

        private HttpWebResponse _getMapped(string name)
        {
            // The full file path is escaped into the query value, so its separators cannot break
            // the query string.
            return _get("ValdazaFileHandler.axd?path=" + Uri.EscapeDataString(Path.Combine(_web.Files, name)) + "&mode=mapped", null);
        }

        [Fact]
        public void FileHandler_AnswersMappedFilesWithTheirBytesAndContentType_AndMissingWith404()
        {
            byte[] css = Encoding.UTF8.GetBytes("body { color: #123456; }");
            // The bytes include 0x00 and 0xFF so that any text conversion during transfer would
            // show up as a mismatch.
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0xFF };
            File.WriteAllBytes(Path.Combine(_web.Files, "site.css"), css);
            File.WriteAllBytes(Path.Combine(_web.Files, "logo.png"), png);

            HttpWebResponse response = _getMapped("site.css");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // StartsWith allows a charset suffix on the text type; the image type must match
            // exactly.
            Assert.StartsWith("text/css", response.ContentType);
            Assert.Equal(css, _body(response));

            response = _getMapped("logo.png");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("image/png", response.ContentType);
            Assert.Equal(png, _body(response));

            response = _getMapped("missing.css");
            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            // Read only to close the 404 response.
            _body(response);
        }

        [Fact]
        public void Session_StartedByOneRequestIsSeenByTheNextWithTheSameCookie()
        {
            var cookies = new CookieContainer();
            string[] first = Encoding.UTF8.GetString(_body(_get("site1/session.probe", cookies))).Split(' ');
            Assert.Equal("site1", first[1]);
            Assert.Equal("1", first[2]);
            // The key the probe writes equals the ASP.NET_SessionId cookie the server set, which
            // ties the session to that cookie.
            Assert.Equal(first[0], cookies.GetCookies(new Uri(_web.Server.Root))["ASP.NET_SessionId"].Value);

            string[] next = Encoding.UTF8.GetString(_body(_get("site1/session.probe", cookies))).Split(' ');
            // Same cookie, so the same key and site, and the count is now 2.
            Assert.Equal(new[] { first[0], "site1", "2" }, next);

            // without the cookie: a new session
            string[] other = Encoding.UTF8.GetString(_body(_get("site1/session.probe", new CookieContainer()))).Split(' ');
            // A fresh container sends no cookie, so a new session starts with its own key and a
            // count of 1.
            Assert.NotEqual(first[0], other[0]);
            Assert.Equal("1", other[2]);
        }
    }
}
