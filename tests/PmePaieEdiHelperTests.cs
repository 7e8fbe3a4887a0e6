/*
 * Tests the EDI helper managers against a local HTTP server that one fixture runs for the whole
 * class. Each test first seeds the server through Give and then calls a helper built for the Dev
 * environment. It checks the parsed result, and after a failure it checks the manager's
 * LastHttpErrorCode and LastErrorMessage. Because every test shares the fixture, data seeded by
 * one test stays on the server for the tests after it.
 */
using System;
using System.Linq;
using System.Net;
using System.Security;
using Newtonsoft.Json.Linq;
using PmePaieEdiHelper;
using PmePaieEdiHelper.ComModels;
using PmePaieEdiHelper.ComModels.EdiHelper;
using PmePaieEdiHelper.ComModels.EdiHelper.Bpij;
using PmePaieEdiHelper.ComModels.EdiHelper.TauxAT;
using PmePaieEdiHelper.ComModels.EdiPortalServicesHelperManager;
using PayrollPortalServer;
using Xunit;

namespace Backend.Tests
{
    // 008's Dev environment is http://127.0.0.1:3000/: the stand-in serves the payroll API and the portal there.
    public sealed class PayrollPortalFixture : IDisposable
    {
        /// <summary>
        /// xUnit builds one PayrollPortalFixture per test class, so all of PmePaieEdiHelperTests
        /// share this server.
        /// </summary>
        public readonly Server Server = new Server(3000);

        /// <summary>
        /// The server is started in the constructor so that it is listening before the first test
        /// calls a helper.
        /// </summary>
        public PayrollPortalFixture() { Server.Start(); }

        /// <summary>
        /// xUnit disposes the fixture after the last test of the class, which stops the server.
        /// </summary>
        public void Dispose() { Server.Dispose(); }

        /// <summary>
        /// Sends body with the given HTTP verb to the seeding path under path and returns the
        /// response body as text. The Bpij test reads the returned JSON to get a file token.
        /// </summary>
        public string Give(string method, string path, string body)
        {
            // WebClient throws WebException on an error status, so a seeding request the server
            // refuses fails the test at this point.
            using (var client = new WebClient())
                return client.UploadString("http://127.0.0.1:3000/stand-in/" + path, method, body);
        }
    }

    public class PmePaieEdiHelperTests : IClassFixture<PayrollPortalFixture>
    {
        private readonly PayrollPortalFixture _portal;

        public PmePaieEdiHelperTests(PayrollPortalFixture portal) { _portal = portal; }

        [Fact]
        public void TauxAT_RequestsRatesBySiretAndFetchesThemByTicket()
        {
            // The second record's Resultat and Compression texts are the ones asserted further
            // down as the enum values NonRestitue and Gzip.
            _portal.Give("PUT", "tauxat/12345678900011", @"[
                {IdEnvoi:'E1', DatePublication:'2024-01-15', Regime:'RG', Fraction:'1', Resultat:'disponible', Compression:'none', FileName:'at1.xml', FileContent:'<taux/>'},
                {IdEnvoi:'E2', DatePublication:'2024-02-15', Regime:'RG', Fraction:'2', Resultat:'nonRestitue', Compression:'gzip', FileName:'at2.xml', FileContent:''}]");
            IEdiHelperManager manager = new EdiHelperManager(EnEnvironement.Dev, "jeton");

            // A ticket must be requested first: GetCrm below takes the ticketId that this call
            // returns.
            ITauxAtRequestResponse request = manager.TauxATHelper.RequestCrm("12345678900011");
            Assert.Equal("12345678900011", request.Parameters.Siret);
            ITauxAtResultResponse result = manager.TauxATHelper.GetCrm(request.ticketId);
            Assert.Equal(ResultStatusTauxAT.Done, result.Status);
            Assert.Equal(2, result.Count);
            // The records come back in the order in which they were seeded.
            Assert.Equal(new[] { "E1", "E2" }, result.Data.Select(d => d.IdEnvoi));
            Assert.Equal(CrmResultatTauxAT.NonRestitue, result.Data[1].Resultat);
            Assert.Equal(CrmCompressionTauxAT.Gzip, result.Data[1].Compression);

            // An unknown ticket yields null rather than an exception, and the failure details stay
            // on the manager for the caller to read.
            Assert.Null(manager.TauxATHelper.GetCrm("ticket-perdu"));
            Assert.Equal(404, manager.LastHttpErrorCode);
            Assert.Contains("Ticket inconnu", manager.LastErrorMessage);
        }

        [Fact]
        public void Bpij_ListsStatementsOverWindowsAndPagesThenDownloadsOne()
        {
            _portal.Give("POST", "bpij/11111111100011", "{publication:'2024-01-10T00:00:00', content:'BPIJ A'}");
            // The fileToken the server assigns to this statement is kept so it can be compared
            // with the one the listing reports.
            string token = (string)JObject.Parse(_portal.Give("POST", "bpij/22222222200022", "{publication:'2024-01-12T00:00:00', content:'BPIJ B'}"))["fileToken"];
            IEdiHelperManager manager = new EdiHelperManager(EnEnvironement.Dev, "jeton");
            // The declarant's SIRET and name must be set before GetListBpij; the anonymous manager
            // below shows the listing is refused without them.
            manager.BpijHelper.SiretDeclarant = "99999999900099";
            manager.BpijHelper.NomDeclarant = "Martin";

            // 1 Jan to 15 Mar makes three windows; the first has one statement a page over two pages.
            IBpijResponse list = manager.BpijHelper.GetListBpij("11111111100011,22222222200022", new DateTime(2024, 1, 1), new DateTime(2024, 3, 15));
            // The comma-separated SIRET list gives one Declare per SIRET, in input order.
            Assert.Equal(new[] { "11111111100011", "22222222200022" }, list.declarant.Declares.Select(d => d.siret));
            Assert.All(list.declarant.Declares, d => Assert.Equal(BpijDeclareStatus.OK, d.status));
            IBpijItem item = Assert.Single(list.declarant.Declares[1].bpijItems);
            // Only the date part of publication is compared.
            Assert.Equal(new DateTime(2024, 1, 12), item.publication.Date);
            Assert.Equal(token, item.fileToken);
            Assert.Single(list.declarant.Declares[0].bpijItems);
            Assert.Equal("BPIJ B", manager.BpijHelper.DownloadFile(item.fileToken));

            // Without the declarant the service refuses the page: the window becomes a KO entry.
            IEdiHelperManager anonymous = new EdiHelperManager(EnEnvironement.Dev, "jeton");
            // With one SIRET and a short range the result holds a single Declare.
            IBpijDeclare ko = Assert.Single(anonymous.BpijHelper.GetListBpij("11111111100011", new DateTime(2024, 1, 1), new DateTime(2024, 1, 20)).declarant.Declares);
            Assert.Equal(BpijDeclareStatus.KO, ko.status);
            Assert.Contains("DECLARANT-SIRET", ko.message);
            Assert.Empty(ko.bpijItems);
            // The HTTP status of the refused page stays on the manager even though the call
            // returned a result.
            Assert.Equal(400, anonymous.LastHttpErrorCode);
        }

        /// <summary>
        /// Builds one StatusDetail element. The assessment is first written as XML text and then
        /// escaped, so AssesmentDocument holds it as text content that the helper under test must
        /// unescape and parse. DSN-1 passes an XML declaration as the prefix and DSN-2 passes an
        /// empty one, so both forms are covered.
        /// </summary>
        private static string StatusDetail(string stamp, string status, string code, string declaration)
        {
            // The code goes both into CodeBilan and into the nested anomaly element inside the
            // namespaced rapport.
            string bilan = declaration + "<StatusBilan>" + status + "</StatusBilan><CodeBilan>" + code + "</CodeBilan>"
                         + "<BilanBrut><gipmds:rapport xmlns:gipmds='http://gipmds'><declaration><declaration_anomalie><code>" + code
                         + "</code></declaration_anomalie></declaration></gipmds:rapport></BilanBrut>";
            return "<StatusDetail><ModificationStamp>" + stamp + "</ModificationStamp><AssesmentDocument>"
                 + SecurityElement.Escape(bilan) + "</AssesmentDocument></StatusDetail>";
        }

        [Fact]
        public void Portal_FetchesTheRejectedAndAnomalousReportsOfDeclarations()
        {
            _portal.Give("PUT", "portal/DSN-1", "<StatusDetails>"
                + StatusDetail("2024-02-10T09:30:00", "KO", "11", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>") + "</StatusDetails>");
            // DSN-2 has an ANO status followed by an OK status; only the ANO one is expected in
            // the result.
            _portal.Give("PUT", "portal/DSN-2", "<StatusDetails>"
                + StatusDetail("2024-03-05T10:00:00", "ANO", "20", "")
                + StatusDetail("2024-03-06T10:00:00", "OK", "20", "") + "</StatusDetails>");
            IEdiPortalServicesHelperManager manager = new PortalServicesHelperManager(EnEnvironement.Dev, "jeton", "paie@example.org");

            // DSN-inconnue has no seeded data and yields no entry, so two bilans come back for
            // three ids.
            IDeclarationBilan bilan = manager.EdiPortalServicesHelper.GetDeclarationStatusesInfo(new[] { "DSN-1", "DSN-2", "DSN-inconnue" });
            JArray bilans = (JArray)JObject.Parse(bilan.Bilan)["Bilans"];
            // The XML turns into JSON objects named after its elements, which lets the nested
            // status be reached with one SelectToken path.
            Assert.Equal(new[] { "KO", "ANO" }, bilans.Select(b => (string)b.SelectToken("StatusDetails.StatusDetail.AssesmentDocument.StatusBilan")));
            // declaration_anomalie is indexed as an array even though it has one element, and the
            // prefixed element name needs bracket syntax.
            Assert.Equal("20", (string)bilans[1].SelectToken("StatusDetails.StatusDetail.AssesmentDocument.BilanBrut['gipmds:rapport'].declaration.declaration_anomalie[0].code"));
            // This is DSN-2's ANO stamp: later than DSN-1's KO stamp, while the still later OK
            // stamp is not counted.
            Assert.Equal(new DateTime(2024, 3, 5, 10, 0, 0), bilan.LastModificationDateTime);

            // An empty access token makes the call return null, and the reason is put in
            // LastErrorMessage.
            IEdiPortalServicesHelperManager unsigned = new PortalServicesHelperManager(EnEnvironement.Dev, "", "paie@example.org");
            Assert.Null(unsigned.EdiPortalServicesHelper.GetDeclarationStatusesInfo(new[] { "DSN-1" }));
            Assert.Contains("jeton d'accès absent", unsigned.LastErrorMessage);
        }
    }
}
