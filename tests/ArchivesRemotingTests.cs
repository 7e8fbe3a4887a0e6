using System;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Bratania.Products.Welvirix;
using Bratania.Services.Archives.Bizlog.Main;
using Bratania.Services.Archives.Model.Main;
using netDumbster.smtp;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The program started as its web application is (stubs/WebHost, Global.Application_Start), its archives agent on
    /// port 58152 (Archives.RemotingPort) and its portal the EvleRa stand-in on 58191 (Bratania.DeclarationSageUrl), with
    /// the portal's login stored in its database, its notification mails sent to 127.0.0.1:2529 (Bratania.MailerSmtpHost). The
    /// second process is tests/ArchivesClient.
    /// </summary>
    public sealed class ArchivesRemotingFixture : IDisposable
    {
        /// <summary>
        /// The port here has to match the one the configuration rewrite below puts in place of
        /// 58190.
        /// </summary>
        public const string PortalUrl = "http://127.0.0.1:58191/";
        /// <summary>
        /// The same value goes into the MailerSmtpHost setting written into the configuration, so a
        /// test's SMTP server on this port receives the program's mails.
        /// </summary>
        public const int SmtpPort = 2529;
        /// <summary>
        /// The temporary folder is unique per fixture by its GUID. It holds the application
        /// (app/App_Data/Archives.sdf), the source files and every file the tests write, and
        /// Dispose deletes it whole.
        /// </summary>
        public readonly string Dir;
        /// <summary>
        /// These are the three files that every archive created through the client takes as its
        /// items.
        /// </summary>
        public readonly string Source;
        /// <summary>
        /// This is the client built for net48, which Client runs under mono.
        /// </summary>
        private readonly string _client;
        private readonly EvleRaPortalServer.Server _portal = new EvleRaPortalServer.Server(58191);
        private readonly WebHost.Server _web;

        public ArchivesRemotingFixture()
        {
            _client = Path.Combine(WebAppFixture.Repo, "tests", "ArchivesClient", "bin", "Debug", "net48", "ArchivesClient.exe");
            Dir = Path.Combine(Path.GetTempPath(), "remoting-" + Guid.NewGuid().ToString("N"));
            _web = WebAppFixture.Start(Dir, config => config
                .Replace("127.0.0.1:58190", "127.0.0.1:58191")
                .Replace("<appSettings>", "<appSettings>\n    <add key=\"Archives.RemotingPort\" value=\"58152\" />\n    <add key=\"Bratania.MailerSmtpHost\" value=\"127.0.0.1:" + SmtpPort + "\" />"));
            Source = Directory.CreateDirectory(Path.Combine(Dir, "source")).FullName;
            foreach (string name in new[] { "Bilan 2015.pdf", "Grand livre 2015.pdf", "notes.txt" })
                File.WriteAllText(Path.Combine(Source, name), "contenu de " + name);

            // The portal is started and given the account's password before the first request
            // reaches the application.
            _portal.Start();
            Put("stand-in/accounts/archiviste", "secret");
            // the first request starts the application
            new WebClient().DownloadString(_web.Root + "ValdazaFileHandler.axd?path=" + Uri.EscapeDataString(Path.Combine(Source, "notes.txt")) + "&mode=mapped");

            // the portal's login, as the shell stores it
            using (var cnx = new SqlCeConnection("Data Source=" + Path.Combine(Dir, "app", "App_Data", "Archives.sdf")))
            {
                cnx.Open();
                var command = cnx.CreateCommand();
                command.CommandText = "INSERT INTO [BrataniaLogin] ([InstanceId], [SBMId], [ServiceName], [Login], [KeepPassword], [Password]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)";
                // The password column takes the Base64 of the UTF-8 bytes of "secret", the same
                // password Put gives the portal account. Sealing therefore logs in until a test
                // changes that account.
                object[] values = { Guid.NewGuid(), Guid.NewGuid().ToString(), BrataniaProductsWelvirixStringsBase.AuthorizationPortalName, "archiviste", true, Convert.ToBase64String(Encoding.UTF8.GetBytes("secret")) };
                // Parameters are named @p0 to @p5 in the order of values, matching the order of
                // the column list.
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.Add(new SqlCeParameter { ParameterName = "@p" + i, Value = values[i] });
                command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            // The web host stops before the portal, and both stop before their folder is deleted.
            _web.Dispose();
            _portal.Dispose();
            Directory.Delete(Dir, true);
        }

        /// <summary>Gives the portal stand-in what it answers from.</summary>
        public void Put(string route, string body)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                client.UploadString(PortalUrl + route, "PUT", body);
        }

        /// <summary>Runs the second process with the commands; the lines it writes.</summary>
        public string[] Client(params string[] commands)
        {
            // Each command is wrapped in double quotes, so a field with spaces, such as "Société
            // Test", stays one argument for the client to split on '|'.
            var start = new ProcessStartInfo("mono", "\"" + _client + "\" " + string.Join(" ", commands.Select(c => "\"" + c + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                // A nonzero exit fails the test with all the client wrote as the message. An
                // ArchiveException is caught by the client, so it still exits with 0 and comes
                // back as a line "Error: message".
                Assert.True(process.ExitCode == 0, output + error);
                // Empty entries are dropped, so a command that prints nothing adds no line:
                // "export" followed by "delete" gives just ["True"].
                return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }

    public class ArchivesRemotingTests : IClassFixture<ArchivesRemotingFixture>
    {
        private readonly ArchivesRemotingFixture _fx;

        public ArchivesRemotingTests(ArchivesRemotingFixture fx) { _fx = fx; }

        /// <summary>
        /// Each code becomes one application of version 1.0 named "Application " plus the code. For
        /// example, "100GES" is listed by the client as "100GES 1.0 Application 100GES".
        /// </summary>
        private void GiveApplications(params string[] codes)
        {
            _fx.Put("stand-in/applications", "<ApplicationNames>" + string.Concat(codes.Select(c => "<ApplicationName LongName=\"Application " + c + "\" Code=\"" + c + "\" Version=\"1.0\" />")) + "</ApplicationNames>");
        }

        private void GiveModels()
        {
            // The portal gets one annual model for 100GES, with the items Bilan (*Bilan*.pdf) and
            // Grand livre (*livre*.pdf).
            _fx.Put("stand-in/summaries", "<StandardSummaries><StandardSummary ApplicationName=\"Gestion commerciale\" ApplicationCode=\"100GES\" Version=\"1.0\" Description=\"Clôture\" CreationDate=\"2015-01-01T00:00:00\" PeriodType=\"Annuel\">"
                + "<SubSummaries><SubSummary><Name>Bilan</Name><Filename>*Bilan*.pdf</Filename></SubSummary><SubSummary><Name>Grand livre</Name><Filename>*livre*.pdf</Filename></SubSummary></SubSummaries>"
                + "</StandardSummary></StandardSummaries>");
        }

        private string CreateArchive()
        {
            GiveApplications("100GES");
            GiveModels();
            // All three commands run in one process. The last line is the identifier that create
            // writes after the download results and listings. Dates are day/month/year, as the
            // client parses under fr-FR.
            return _fx.Client("applications", "models", "create|Société Test|100GES|1.0|Clôture|" + _fx.Source + "|Annuel|01/01/2015|31/12/2015").Last();
        }

        [Fact]
        public void SecondProcess_CreatesAnArchiveAndListsTheArchives_ThroughTheRelay()
        {
            string id = CreateArchive();

            // A list line reads identifier, company, application code, period type and state.
            Assert.Contains(id + " Société Test 100GES Annuel Completed", _fx.Client("list"));
        }

        [Fact]
        public void PortalDownloads_StoreModelsAndApplications_AndDeleteAnApplicationGoneFromThePortal()
        {
            GiveApplications("100GES", "100IMM");
            GiveModels();

            // Sorted ordinally, digits come before letters, so the download result "True" ends the
            // list whatever order the client printed.
            Assert.Equal(new[] { "100GES 1.0 Application 100GES", "100IMM 1.0 Application 100IMM", "True" }, _fx.Client("applications").OrderBy(l => l, StringComparer.Ordinal));
            string[] models = _fx.Client("models");
            Assert.Equal("True", models[0]);
            // Except leaves nothing only if all three expected lines appear among the output,
            // which may also hold models from other tests.
            Assert.Empty(new[] { "100GES 1.0 Annuel Gestion commerciale", "Bilan *Bilan*.pdf", "Grand livre *livre*.pdf" }.Except(models));

            GiveApplications("100GES");
            // With 100IMM gone from the portal, the download removes it. The list is left unsorted
            // here, and "True" comes first because the download result prints before the listing.
            Assert.Equal(new[] { "True", "100GES 1.0 Application 100GES" }, _fx.Client("applications"));

            // a new version of an application the program holds is stored, not deleted
            _fx.Put("stand-in/applications", "<ApplicationNames><ApplicationName LongName=\"Application 100GES\" Code=\"100GES\" Version=\"2.0\" /></ApplicationNames>");
            Assert.Equal(new[] { "True", "100GES 2.0 Application 100GES" }, _fx.Client("applications"));
        }

        [Fact]
        public void PortalProcess_SavesTheStandardModelsItDownloads()
        {
            _fx.Put("stand-in/summaries", "<StandardSummaries><StandardSummary ApplicationName=\"Immobilisations\" ApplicationCode=\"100IMM\" Version=\"1.0\" Description=\"\" CreationDate=\"2015-01-01T00:00:00\" PeriodType=\"Annuel\">"
                + "<SubSummaries><SubSummary><Name>Tableau</Name><Filename>*immo*.pdf</Filename></SubSummary></SubSummaries></StandardSummary></StandardSummaries>");
            // The download is called straight on the program's remoting service on port 58152,
            // without the client.
            var relay = new ArchivesRelay();
            relay.SetConnectionInfo("127.0.0.1", 58152, ArchivesRemoteServiceRegistration.ServiceName);
            relay.Connect();
            relay.ArchivePortailDownloadStandardTableOfContentFromProtal();

            // the models are listed from the program's database: the portal now gives none
            _fx.Put("stand-in/summaries", "<StandardSummaries />");
            // The models command downloads again before it lists, so this also needs the empty
            // download to leave the stored model in place.
            Assert.Contains("100IMM 1.0 Annuel Immobilisations", _fx.Client("models"));
        }

        [Fact]
        public void Sealing_WritesTheSealFileAndStoresTheAuthorization_AndAWrongLoginGivesThePortalError()
        {
            GiveApplications("100GES");
            GiveModels();
            // The company name holds an ampersand, which the seal file must escape.
            string id = _fx.Client("applications", "models", "create|Dupont & Fils|100GES|1.0|Clôture|" + _fx.Source + "|Annuel|01/01/2015|31/12/2015").Last();
            string seal = Path.Combine(_fx.Dir, "scellement-" + id + ".xml");

            string[] lines = _fx.Client("seal|" + id + "|" + seal);
            // The first line is the service's result. Each authorization line follows as "archive
            // status login".
            Assert.Equal("True", lines[0]);
            Assert.Contains(id + " AuthorizedBySage archiviste", lines);
            string text = File.ReadAllText(seal);
            Assert.Contains("<Fichier>" + Path.Combine(_fx.Source, "Bilan 2015.pdf"), text);
            Assert.Contains("<i12>AuthorizedBySage</i12>", text);
            // the company's ampersand is escaped, so the seal file reads back as XML
            var sealXml = new System.Xml.XmlDocument();
            sealXml.Load(seal);
            Assert.Equal("Dupont & Fils100GESAnnuel", sealXml.SelectSingleNode("//ArchiveInfo/i2").InnerText);

            // Only the portal's password changes; the stored login still holds "secret", so the
            // portal refuses it. The finally puts it back because later tests in the shared
            // fixture log in with it.
            _fx.Put("stand-in/accounts/archiviste", "changé");
            try
            {
                // The client writes the caught ArchiveException as "Error: message".
                Assert.Equal("PortalError: Identifiant ou mot de passe du portail incorrect (archiviste)", _fx.Client("seal|" + id + "|" + seal)[0]);
            }
            finally
            {
                _fx.Put("stand-in/accounts/archiviste", "secret");
            }
        }

        [Fact]
        public void ArchiveExportedToAFile_IsImportedBackWithItsItemsAndFiles()
        {
            string id = CreateArchive();
            string[] items = _fx.Client("items|" + id);
            Assert.Equal("Gestion commerciale Annuel", items[0]);
            Assert.Contains(id + " Bilan " + Path.Combine(_fx.Source, "Bilan 2015.pdf"), items);
            // The first line is the model's name and period, followed by one line per item: 1 + 3
            // files of Source = 4.
            Assert.Equal(4, items.Length);
            string transfer = Path.Combine(_fx.Dir, "transfert-" + id + ".xml");
            string folder = Directory.CreateDirectory(Path.Combine(_fx.Dir, "import-" + id)).FullName;

            // Export and delete run in one process, and only the export prints a result.
            Assert.Equal(new[] { "True" }, _fx.Client("export|" + id + "|" + transfer, "delete|" + id));
            Assert.DoesNotContain(_fx.Client("list"), l => l.StartsWith(id));
            // The import result is an object array joined with spaces: {1, false, 1} prints as "1
            // False 1".
            Assert.Equal("1 False 1", _fx.Client("import|" + transfer + "|" + folder)[0]);

            // the items are back, their files in the folder of the import (its path joined as the code joins it)
            Assert.Equal(items.Select(l => l.Replace(_fx.Source + "/", folder + "\\")).OrderBy(l => l), _fx.Client("items|" + id).OrderBy(l => l));
            // Every source file must also come back byte for byte in the import folder.
            foreach (string file in Directory.GetFiles(_fx.Source))
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(folder, Path.GetFileName(file))));
        }

        [Fact]
        public void StateChangeAfterBurning_IsLoggedAndMailedToTheSubscribersOfItsApplication()
        {
            string id = CreateArchive();
            using (SimpleSmtpServer smtp = SimpleSmtpServer.Start(ArchivesRemotingFixture.SmtpPort))
            {
                // Addresses hold the archive identifier so they stay unique in the shared
                // database. The 100IMM subscriber belongs to another application and should get
                // nothing.
                _fx.Client("subscribe|" + id + "@example.test|100GES|ErrorSucces", "subscribe|autre-" + id + "@example.test|100IMM|ErrorSucces", "state|" + id + "|Done|DVD|/media/dvd|true");
                // The loop polls up to 50 × 100 ms = 5 s for the first mail.
                for (int i = 0; i < 50 && smtp.ReceivedEmailCount < 1; i++)
                    Thread.Sleep(100);
                // Single fails if the 100IMM subscriber was mailed too.
                SmtpMessage mail = Assert.Single(smtp.ReceivedEmail);
                Assert.Equal(id + "@example.test", mail.ToAddresses[0].Address);
                Assert.Equal("Welvirix", mail.Headers["Subject"]);
            }
            Assert.Contains(id + " Société Test 100GES Annuel Done", _fx.Client("list"));

            using (var cnx = new SqlCeConnection("Data Source=" + Path.Combine(_fx.Dir, "app", "App_Data", "Archives.sdf")))
            {
                cnx.Open();
                var command = cnx.CreateCommand();
                // The apostrophe inside the SQL literal is doubled.
                command.CommandText = "SELECT [Description] FROM [BrataniaEventLog] WHERE [ItemIdentification] = @p0 AND [CodeEvent] = 'Gravure de l''archive'";
                command.Parameters.Add(new SqlCeParameter { ParameterName = "@p0", Value = id });
                // The description is the fixed text, a newline, and then the medium given to the
                // state command.
                Assert.Equal("L'archive a été gravée" + Environment.NewLine + "DVD", command.ExecuteScalar());
            }
        }

        [Fact]
        public void DuplicateArchive_HasItsOwnCopyOfTheItems()
        {
            string id = CreateArchive();

            // The duplicate command prints exactly one line: the copy's identifier.
            string copy = _fx.Client("duplicate|" + id).Single();
            Assert.NotEqual(id, copy);
            // Each item line starts with its parent archive's identifier, so the copy's lines are
            // the original's with that identifier swapped.
            Assert.Equal(_fx.Client("items|" + id).Select(l => l.Replace(id, copy)).OrderBy(l => l), _fx.Client("items|" + copy).OrderBy(l => l));
        }

        [Fact]
        public void XmlFileOfAnItem_IsPointedAtAStylesheet()
        {
            // The XML file is written in Dir, not Source, so it is not taken in as an item of any
            // archive.
            string xml = Path.Combine(_fx.Dir, "balance.xml");
            File.WriteAllText(xml, "<?xml version=\"1.0\"?><Balance/>");
            string id = CreateArchive();

            _fx.Client("stylesheet|" + id + "|Bilan|" + xml + "|AccountArchStyleSheetView.xsl|/styles");
            // The href joins the given path and the stylesheet name with a backslash: "/styles" +
            // "\" + "AccountArchStyleSheetView.xsl".
            Assert.Contains("<?xml-stylesheet type=\"text/xsl\" href=\"/styles\\AccountArchStyleSheetView.xsl\"?>", File.ReadAllText(xml));
        }
    }
}
