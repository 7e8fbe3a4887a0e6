/*
 * Tests render jobs that run outside an ordinary page request: mailing a rendered page over SMTP,
 * the engine's internal web server that answers with PDF files, the step debugger on a TCP port,
 * and the console executable run as a process of its own. RenderJobsFixture writes a shop master
 * and starts one application for the test class. The tests drive it by HTTP, raw sockets and a
 * line-based debugger session. Mail may arrive after the request returns, so the mail tests start
 * a netDumbster receiver first and then poll until a message is delivered.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using netDumbster.smtp;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Backend.Tests
{
    // The web application started from a copy whose web.config names a master the fixture writes, the SMTP server
    // of the mailed pages (netDumbster, 127.0.0.1:2527), the internal web server's port and the step debugger.
    public sealed class RenderJobsFixture : IDisposable
    {
        public readonly WebHost.Server Server;
        public readonly int WebServerPort;
        public readonly string MasterDir;
        private readonly string _dir;

        /// <summary>
        /// A separate temporary root per fixture. WriteShop returns the master directory it wrote
        /// there.
        /// </summary>
        public RenderJobsFixture()
        {
            _dir = Path.Combine(Path.GetTempPath(), "renderjobs-" + Guid.NewGuid().ToString("N"));
            MasterDir = HtmlPagesFixture.WriteShop(_dir, MainFile);
            // The internal web server's port is picked before start so the same number can go into
            // the config and into the tests' URLs.
            WebServerPort = WebAppFixture.FreePort();
            // The SMTP port becomes 2527, which the mail tests listen on. The port and debugger
            // keys are handed to ShopSettings together with the master directory.
            Server = WebAppFixture.Start(_dir, config => config
                .Replace("port=\"2525\"", "port=\"2527\"")
                .Replace("<appSettings>", HtmlPagesFixture.ShopSettings(MasterDir, 58155,
                    "\n    <add key=\"Valdaza.WebServerPort\" value=\"" + WebServerPort + "\" />"
                    + "\n    <add key=\"Valdaza.DebugerEnabled\" value=\"true\" />")));
        }

        public const string MainFile = @"<resources xmlns:valdaza-prog='valdaza-prog' xmlns:valdaza-render='valdaza-render'>
  <prog name='order' scope='Session'>
    <valdaza-prog:property name='total' type='integer' scope='Session' value='=42'/>
  </prog>
  <page name='index' title='Commande'>
    <valdaza-render:label prompt='Merci pour votre commande'/>
    <valdaza-render:form name='f'>
      <valdaza-render:button name='mail' prompt='Envoyer' action=""session.MailPage('shop@example.test', 'a@example.test, b@example.test', '', '', 'Votre commande', 'receipt')""/>
      <valdaza-render:button name='lost' prompt='Perdu' action=""session.MailPage('shop@example.test', 'a@example.test', '', '', 'Perdu', 'nopage')""/>
    </valdaza-render:form>
  </page>
  <page name='receipt' title='Reçu'>
    <valdaza-render:label prompt='=""Total de la commande : "" + order.total'/>
  </page>
</resources>";

        public void Dispose()
        {
            Server.Dispose();
            // An IOException from the delete is swallowed so teardown cannot fail a run.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }
    }

    public class ValdazaRenderJobsTests : IClassFixture<RenderJobsFixture>
    {
        private readonly RenderJobsFixture _web;
        /// <summary>
        /// xUnit builds a new test class instance per test, so each test starts with an empty
        /// container. Within one test, every request shares the same engine session.
        /// </summary>
        private readonly CookieContainer _cookies = new CookieContainer();

        public ValdazaRenderJobsTests(RenderJobsFixture web) { _web = web; }

        private string _get(string url, string form = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = _cookies;
            request.UserAgent = "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0";
            // With a form, the request becomes a URL-encoded UTF-8 POST. Without one, it stays a
            // GET.
            if (form != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(form);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        // Posts the page's form through the button of that text.
        private string _click(string button)
        {
            // The button values come from the current render, so the page is fetched fresh before
            // each click.
            string page = _get(_web.Server.Root + "site1/defaultsgx.asp");
            // Captures the value attribute of the button whose inner text is exactly the given
            // text. The text is placed into the pattern unescaped.
            Match key = Regex.Match(page, "<button[^>]*value=\"([^\"]+)\"[^>]*>" + button + "</button>");
            Assert.True(key.Success, page);
            // Posting the context key is how the engine runs that button's action.
            return _get(_web.Server.Root + "site1/defaultsgx.asp", "__valdaza_contextKey=" + Uri.EscapeDataString(key.Groups[1].Value));
        }

        [Fact]
        public void MailPage_SendsTheRenderedPageAsHtml_ToBothAddresses()
        {
            // A receiver per test on 2527, the port the fixture's config sends mail to. The using
            // block stops it.
            using (SimpleSmtpServer smtp = SimpleSmtpServer.Start(2527))
            {
                _click("Envoyer");
                // Polls at most 50 times at 100 ms and stops at the first mail.
                for (int i = 0; i < 50 && smtp.ReceivedEmailCount < 1; i++)
                    Thread.Sleep(100);
                Assert.Equal(1, smtp.ReceivedEmailCount);
                SmtpMessage mail = smtp.ReceivedEmail[0];
                // The comma-separated recipient list arrives as two separate addresses, in their
                // written order.
                Assert.Equal(new[] { "a@example.test", "b@example.test" }, Array.ConvertAll(mail.ToAddresses, a => a.Address));
                Assert.Equal("Votre commande", mail.Headers["Subject"]);
                Assert.Contains("Content-Type: text/html", mail.Data);
                // The mailed body is the receipt page rendered with the session's total of 42.
                Assert.Contains("<span>Total de la commande : 42</span>", mail.MessageParts[0].BodyData);
            }
        }

        [Fact]
        public void MailPage_OfAPageThatDoesNotExist_MailsTheEnginesError()
        {
            using (SimpleSmtpServer smtp = SimpleSmtpServer.Start(2527))
            {
                _click("Perdu");
                for (int i = 0; i < 50 && smtp.ReceivedEmailCount < 1; i++)
                    Thread.Sleep(100);
                Assert.Equal("Perdu", smtp.ReceivedEmail[0].Headers["Subject"]);
                // The engine's error page for the missing page is what gets mailed, under the
                // button's subject.
                Assert.Contains("<td height=\"50\" valign=\"top\">page not found : nopage</td>", smtp.ReceivedEmail[0].MessageParts[0].BodyData);
            }
        }

        [Fact]
        public void InternalWebServer_AnswersAPageRequest_WithAPdfHoldingThePagesText_AlsoAfterAMissingPage()
        {
            // Requests go straight to the internal web server on the fixture's port, not through
            // the application root.
            string index = "http://127.0.0.1:" + _web.WebServerPort + "/index.html";
            // a page that doesn't exist first: the engine's error; the next page (showing it once) in a file of its own
            _get(index + "?__valdaza_action=" + Uri.EscapeDataString("session.GoPage('nopage')"));
            // After the missing page, the next answer names its PDF as out_ followed by digits.
            Assert.Matches("data=\"out_[0-9]+\\.pdf\"", _get(index + "?__valdaza_action=" + Uri.EscapeDataString("session.GoPage('index')")));
            // A bare request with no action renders the index page again.
            Assert.Equal("Merci pour votre commande\n", _pdfText(_get(index)));

            // a posted form whose body comes a while after its headers: read whole, its action runs
            string posted = _raw("POST /index.html HTTP/1.1\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: 42\r\n\r\n", "__valdaza_action=session.GoPage('receipt')");
            // Content-Length 42 is the body's length: 17 characters for __valdaza_action= plus 25
            // for session.GoPage('receipt'). The receipt label renders with the total.
            Assert.Equal("Total de la commande : 42\n", _pdfText(posted));
            // an action whose encoded '&&' stays in its value
            Assert.Equal("Merci pour votre commande\n", _pdfText(_get(index + "?__valdaza_action=" + Uri.EscapeDataString("session.GoPage(order.total > 0 && order.total < 100 ? 'index' : 'receipt')"))));
            // a request the server fails on: the error's message, not its stack
            string failed = _raw("PUT /index.html HTTP/1.1\r\nContent-Length: 1\r\n\r\n", "a");
            // PUT is refused, and the answer carries only the exception's message inside a pre
            // element.
            Assert.Contains("<pre>Error:Specified method is not supported.</pre>", failed);
        }

        // The text of the pdf the internal web server's answer shows.
        private string _pdfText(string answer)
        {
            // Takes the first data attribute in the answer. Without one, the assertion fails and
            // shows the answer.
            Match data = Regex.Match(answer, "data=\"([^\"]+)\"");
            Assert.True(data.Success, answer);
            using (var client = new WebClient())
            {
                byte[] pdf = client.DownloadData("http://127.0.0.1:" + _web.WebServerPort + "/" + data.Groups[1].Value);
                Assert.StartsWith("application/pdf", client.ResponseHeaders["Content-Type"]);
                // Import mode is enough here, since the document is only read.
                PdfDocument document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);
                var text = new StringBuilder();
                // Only Tj operators are collected, one line each, so text drawn with TJ arrays
                // would not appear.
                foreach (CObject item in ContentReader.ReadContent(document.Pages[0]))
                    if (item is COperator op && op.OpCode.OpCodeName == OpCodeName.Tj)
                        text.Append(((CString)op.Operands[0]).Value).Append('\n');
                return text.ToString();
            }
        }

        // Sends the request's head to the internal web server, its body a second and a half later, and reads the answer.
        private string _raw(string head, string body)
        {
            // The request is written by hand so the head and the body can be sent at different
            // times.
            using (var client = new TcpClient("127.0.0.1", _web.WebServerPort))
            {
                NetworkStream stream = client.GetStream();
                // The text is ASCII, so each character is one byte and the string length is the
                // byte count.
                stream.Write(Encoding.ASCII.GetBytes(head), 0, head.Length);
                Thread.Sleep(1500);
                stream.Write(Encoding.ASCII.GetBytes(body), 0, body.Length);
                // ReadToEnd returns only once the server closes the connection.
                return new StreamReader(stream).ReadToEnd();
            }
        }

        // Reads the debugger's answers up to the line holding that text.
        private static string _readUntil(StreamReader reader, string text)
        {
            // Keeps every line read so a failure shows everything the debugger said.
            var read = new StringBuilder();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                read.AppendLine(line);
                if (line.Contains(text))
                    return line;
            }
            throw new Xunit.Sdk.XunitException("no '" + text + "' in: " + read);
        }

        [Fact]
        public void Debugger_StopsTheRenderAtABreakpoint_AndEvaluatesAnExpressionThere()
        {
            // the first render starts the debugger (Valdaza.DebugerEnabled), on 127.0.0.1:8010
            _get(_web.Server.Root + "site2/defaultsgx.asp");
            // Retries at most 50 times at 100 ms. Once i reaches 50, the filter is false and the
            // SocketException propagates.
            var client = new TcpClient();
            for (int i = 0; !client.Connected; i++)
            {
                try { client.Connect(IPAddress.Loopback, 8010); }
                catch (SocketException) when (i < 50) { Thread.Sleep(100); }
            }
            using (client)
            {
                var reader = new StreamReader(client.GetStream());
                // AutoFlush sends each command at once instead of leaving it in the writer's
                // buffer.
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                _readUntil(reader, "Welcome");
                // a breakpoint on the label of the page (line 6 of the tag file), the file named as the engine names it
                string source = Path.Combine(_web.MasterDir, "_valdaza_shop", "Resources", "main.valdaza").Replace('/', '\\');
                // The command is addbreak followed by the file path and the line number.
                writer.WriteLine("addbreak " + source + " 6");
                _readUntil(reader, "addBreakpoint");
                // The render runs on its own task because it blocks at the breakpoint until the
                // debugger lets it go.
                var render = System.Threading.Tasks.Task.Run(() => _get(_web.Server.Root + "site2/defaultsgx.asp"));
                // the first tag reported is the one it stops at
                Assert.Equal("Break:5 valdaza_label 6 6 " + source + " valdaza-render:label", _readUntil(reader, "Break:"));
                // The render has not finished within 500 ms, which shows it is still paused.
                Assert.False(render.Wait(500));
                writer.WriteLine("evaluate order.total");
                Assert.Equal("result ( order.total )= 42", _readUntil(reader, "result"));
                // Detaching lets the paused render finish, so Result holds the full page.
                writer.WriteLine("dettach");
                Assert.Contains("Merci pour votre commande", render.Result);
            }
        }
    }

    // The console start of the engine's connectors (027_Backend/Console), a process of its own, on a master of two pages.
    public class ValdazaConsoleTests
    {
        /// <summary>
        /// Unlike the debugger helper, this one keeps nothing of the lines it skips.
        /// </summary>
        private static string _readUntil(StreamReader reader, string text)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
                if (line.Contains(text))
                    return line;
            throw new Xunit.Sdk.XunitException("no '" + text + "' in the console's output");
        }

        [Fact]
        public void DebugConnector_RendersThePageToItsOutputFile_ThenGoPageRendersAnother()
        {
            string repo = WebAppFixture.Repo;
            string master = Path.Combine(Path.GetTempPath(), "valdazaconsole-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(master, "_valdaza_demo", "Resources"));
            // The $scripts placeholder in the mapping is replaced with the repository's scripts
            // directory.
            File.WriteAllText(Path.Combine(master, "_valdaza_demo", "masterMapping.xml"), HtmlPagesFixture.MasterMapping.Replace("$scripts", Path.Combine(repo, "026_ValdazaKernelAspx", "src", "Scripts")));
            File.WriteAllText(Path.Combine(master, "_valdaza_demo", "Resources", "main.valdaza"), @"<resources xmlns:valdaza-render='valdaza-render'>
  <page name='index' title='Accueil'><valdaza-render:label prompt='Bienvenue'/></page>
  <page name='done' title='Fin'><valdaza-render:label prompt='Au revoir'/></page>
</resources>");
            // The console runs under mono with debug, the master key demo, and a master value made
            // of directory, main file and virtual path.
            var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(repo, "027_Backend", "Console", "bin", "Debug", "net48", "ValdazaConsole.exe")
                + "\" debug demo \"" + master + ";main.valdaza;/demo/\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            // MONO_IOMAP=all makes mono map backslashes and letter case in file paths.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = System.Diagnostics.Process.Start(start))
            {
                try
                {
                    _readUntil(process.StandardOutput, "Waiting user input");
                    // The first out_*.html anywhere under the master is taken as the render's
                    // output file.
                    string output = Directory.GetFiles(master, "out_*.html", SearchOption.AllDirectories)[0];
                    Assert.Contains("<title>Accueil</title></head><body><span>Bienvenue</span>", File.ReadAllText(output));
                    process.StandardInput.Write("3\ndone\n");
                    _readUntil(process.StandardOutput, "Waiting user input");
                    process.StandardInput.Write("0\n");
                    _readUntil(process.StandardOutput, "Waiting user input");
                    Assert.Contains("<title>Fin</title></head><body><span>Au revoir</span>", File.ReadAllText(output));
                }
                finally
                {
                    // Runs whether the assertions pass or fail, so the process and the temporary
                    // master never outlive the test.
                    process.Kill();
                    Directory.Delete(master, true);
                }
            }
        }
    }
}
