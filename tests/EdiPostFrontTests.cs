/*
 * Runs the EDI post front managers against a local `EdiServer` on port 58443. The Localhost
 * environment is pointed at that server through a process-wide environment variable. `EdiStandIn`
 * is one xUnit class fixture: it starts the server before the tests and disposes it after them.
 * Each test first has `SignInOnce` obtain a refresh token by a password grant and store it under
 * its client id and scope. Only then does it create a manager, whose `Connect(false)` signs in
 * from that stored token without the user. Each test uses its own client id, and because the
 * server's declarations and blobs accumulate across tests, tests search by their own ids or
 * compare counts taken before.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using EdiPortalServer;
using Newtonsoft.Json.Linq;
using Sage.Edi.Declarations.Data.Common;
using Sage.Edi.Declarations.Data.Social;
using Sage.EdiPostFront;
using Sage.EdiPostFront.ComModels;
using SageID.OAuthClientLibrary.Storage;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The EDI stand-in server, which the Localhost environment is pointed at.</summary>
    public sealed class EdiStandIn : IDisposable
    {
        /// <summary>
        /// The same scope is used for the token request and for the manager, so the stored refresh
        /// token is found under the same key.
        /// </summary>
        public const string Scope = "openid edi";
        public EdiServer Server { get; private set; }

        public EdiStandIn()
        {
            // The port must match the URL set just below.
            Server = new EdiServer(58443);
            Server.Start();
            // Set after the server starts and before any test creates a manager.
            Environment.SetEnvironmentVariable("EDIPOSTFRONT_LOCALHOST_URL", "http://127.0.0.1:58443");
        }

        /// <summary>
        /// What the user does once in the sign-in page: signs in at the provider; the refresh token
        /// is kept where the sign-in provider looks for it.
        /// </summary>
        public void SignInOnce(string login, string password, string clientId)
        {
            using (var http = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new[]
                {
                    new System.Collections.Generic.KeyValuePair<string, string>("grant_type", "password"),
                    new System.Collections.Generic.KeyValuePair<string, string>("client_id", clientId),
                    new System.Collections.Generic.KeyValuePair<string, string>("username", login),
                    new System.Collections.Generic.KeyValuePair<string, string>("password", password),
                    new System.Collections.Generic.KeyValuePair<string, string>("scope", Scope),
                });
                // Posts a password grant to the server's token endpoint and blocks on the result.
                // The JSON answer is read for its `refresh_token`.
                var answer = JObject.Parse(http.PostAsync(Server.Root + "connect/token", form).Result.Content.ReadAsStringAsync().Result);
                // Stored under client id and scope, where a later `Connect(false)` for the same
                // pair looks for it.
                new PersistentOAuthRefreshTokenStorage().Write(clientId, Scope, (string)answer["refresh_token"]);
            }
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// `IClassFixture` gives every test here the same `EdiStandIn`, and so the same server and its
    /// accumulated data.
    /// </summary>
    public class EdiPostFrontTests : IClassFixture<EdiStandIn>
    {
        private readonly EdiStandIn _standIn;

        public EdiPostFrontTests(EdiStandIn standIn)
        {
            _standIn = standIn;
        }

        /// <summary>A SageID manager for the Localhost environment, signed in as the given user.</summary>
        private EdiPostFrontManager SignedIn(string login, string password, string clientId)
        {
            // Signing in must come first: the manager created next connects only from the stored
            // token.
            _standIn.SignInOnce(login, password, clientId);
            var manager = EdiPostFrontManagerFactory.CreateSageIdEdiPostFrontManager(enEnvironement.Localhost, clientId, "", EdiStandIn.Scope);
            // A failed connection shows the manager's last exception as the assertion message.
            Assert.True(manager.OAuthHelper.Connect(false), manager.LastException?.ToString());
            manager.OAuthHelper.PublicKey = _standIn.Server.PublicKeyXml;
            return manager;
        }

        /// <summary>
        /// A real-mode DSN whose first nine SIRET digits form the SIREN queried in the portal test.
        /// </summary>
        private static EdiDsn Dsn(string siret)
        {
            return new EdiDsn { EntrepriseDeclare = new EntrepriseDeclare { Siret = siret, RaisonSociale = "Dupont SA" }, Mode = Mode.Reel };
        }

        [Fact]
        public void ComEntry_CreatesManagersForEachSignInKind()
        {
            // The COM entry builds a manager for each sign-in kind. With an audience, the audience
            // becomes an extra OAuth parameter. An empty audience makes `Connect` fail, leaving an
            // `ArgumentNullException`.
            var com = new EdiPostFront();
            IEdiPostFrontManager sageId = com.CreateManager(enEnvironement.Localhost, EdiStandIn.Scope, "client-com", "C0001");
            Assert.Equal(enEnvironement.Localhost, sageId.Environement);
            Assert.Equal(enAuthorisationType.SageIDOAUth, sageId.AuthorisationType);
            Assert.Equal("C0001", sageId.CustomerCode);

            var cloudId = (EdiPostFrontManager)com.CreatePostFrontManagerWithAudience(enEnvironement.Localhost, EdiStandIn.Scope, "client-com", "C0001", "edi-api");
            Assert.Equal(enAuthorisationType.CloudIDOAUthSage, cloudId.AuthorisationType);
            Assert.Equal("edi-api", cloudId.OAuthHelper.ExtraParameters["audience"]);

            // No audience: the CloudID sign-in refuses to start.
            var noAudience = com.CreatePostFrontManagerAuthType(enAuthorisationType.CloudIDOAUthSage, enEnvironement.Localhost, EdiStandIn.Scope, "client-com", "C0001", "");
            Assert.False(noAudience.OAuthHelper.Connect(false));
            Assert.IsType<ArgumentNullException>(((EdiPostFrontManager)noAudience).LastException);
        }

        [Fact]
        public void SignIn_GetsATokenAndCustomerCode_SignOutEndsTheSession()
        {
            var manager = SignedIn("alice", "alice-pwd", "client-sign");
            IOAuthHelper oauth = manager.OAuthHelper;
            // Three dot-separated parts: the header.payload.signature shape of a JWT.
            Assert.Equal(3, oauth.AccessToken.Split('.').Length);
            Assert.Equal("C0001", manager.CustomerCode);
            // The counters record the last outcome: 1 after success, and -1 after the failed
            // connection below.
            Assert.Equal(1, oauth.ConnectCompleted);

            oauth.Disconnect();
            Assert.Equal(string.Empty, oauth.AccessToken);
            Assert.Equal(1, oauth.DisconnectCompleted);

            // Signed out: no session is left to sign in again without the user.
            Assert.False(oauth.Connect(false));
            Assert.Equal("User not logged", manager.LastException.Message);
            Assert.Equal(-1, oauth.ConnectCompleted);
        }

        [Fact]
        public void IsAuthorized_AnswersFromTheUsersRights()
        {
            var manager = SignedIn("alice", "alice-pwd", "client-rights");
            // The user's rights allow DSN and VAT but not DUCS. The refusal is read back from
            // `LastErrorMessage`.
            Assert.True(manager.PostAzureHelper.IsAuthorized(TypeFlux.EdiDsn));
            Assert.True(manager.PostAzureHelper.IsAuthorizedOnline(TypeFlux.EdiTva));

            Assert.False(manager.PostAzureHelper.IsAuthorized(TypeFlux.EdiDucs));
            Assert.Equal("Droit d'envoi refusé pour le flux EdiDucs", manager.LastErrorMessage);

            // With no customer code, the online check fails before it reaches the rights.
            manager.CustomerCode = "";
            Assert.False(manager.PostAzureHelper.IsAuthorizedOnline(TypeFlux.EdiDsn));
            Assert.StartsWith("Suivi des envois impossible", manager.LastErrorMessage);
        }

        [Fact]
        public void Post_UploadsTheFileAndRegistersTheDeclaration()
        {
            var manager = SignedIn("alice", "alice-pwd", "client-post");
            var dsn = Dsn("12345678900011");
            // Returns the sending id under which the server registered the content, the
            // declaration's location and the customer code.
            var id = manager.PostAzureHelper.Post(TypeFlux.EdiDsn, dsn, "S10.G00.00.001,'Paie'");
            Assert.False(string.IsNullOrEmpty(id), manager.LastErrorMessage + " " + manager.LastException);
            var registered = _standIn.Server.Declarations.Single(d => d.IdEnvoi == id);
            Assert.Equal("S10.G00.00.001,'Paie'", registered.Content);
            Assert.Equal(dsn.DeclarationLocation, (string)registered.Meta["DeclarationLocation"]);
            Assert.Equal("C0001", registered.CodeOctave);

            var tva = manager.PostAzureHelper.PostAsync(TypeFlux.EdiTva, new Declaration(), "TVA 3310").Result;
            Assert.Equal("EdiTva", _standIn.Server.Declarations.Single(d => d.IdEnvoi == tva).TypeFlux);

            // A flux type the user may not send: refused before anything is uploaded.
            var blobs = _standIn.Server.Blobs.Count;
            Assert.Equal(string.Empty, manager.PostAzureHelper.PostOnline(TypeFlux.EdiDucs, new Declaration(), "DUCS"));
            Assert.Equal("Droit d'envoi refusé pour le flux EdiDucs", manager.LastErrorMessage);
            Assert.Equal(blobs, _standIn.Server.Blobs.Count);
        }

        [Fact]
        public void PortalApi_AnswersForTheSignedInUser()
        {
            var manager = SignedIn("alice", "alice-pwd", "client-portal");
            // Two DSNs for a SIREN no other test uses, so its indicator count is exactly 2.
            manager.PostAzureHelper.PostOnline(TypeFlux.EdiDsn, Dsn("55544433300012"), "DSN 1");
            manager.PostAzureHelper.PostOnline(TypeFlux.EdiDsn, Dsn("55544433300012"), "DSN 2");
            IOAuthApiHelper api = manager.OAuthHelper.ApiCall;

            var previous = Thread.CurrentThread.CurrentCulture;
            // The dates are passed as dd/MM/yyyy under the French culture, which is restored
            // afterwards for the thread's other work.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                var today = DateTime.Today.ToString("dd/MM/yyyy");
                var informer = Assert.Single(api.GetIndicatorByPeriodSiren(today, today, "555444333"));
                Assert.Equal(2, informer.Count);
                Assert.Contains("filters=3&", api.GetUrlConnectToEdiOnlineDsnWithFilter(3, today, today, "555444333"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
            Assert.Equal("alice@cabinet.test", api.GetClientUserInfos().Email);
            Assert.Equal("alice@cabinet.test;bob@cabinet.test", manager.OAuthHelper.ApiCall.GetUsers());
            Assert.StartsWith(_standIn.Server.Root + "Connect?ticket=", api.GetUrlConnectToEdiOnline());

            // A token the provider never issued: no answer, the failure is kept.
            manager.OAuthHelper.AccessToken = "not.a.token";
            Assert.Null(api.GetUrlConnectToEdiOnline());
            Assert.Contains("401", manager.LastException.Message);
        }

        [Fact]
        public void PasFpocAndAuthApi_ReadTheCustomersData()
        {
            var manager = SignedIn("alice", "alice-pwd", "client-api");
            IOAuthPasHelper pas = manager.OAuthHelper.PasCall;
            // Requests a CRM for the SIRET, then reads it back by its id.
            var request = pas.RequestCrm("12345678900011");
            var crm = pas.GetCrm(request.CrmID);
            Assert.Equal(2, crm.Count);
            Assert.Contains("taux=\"7.5\"", crm.Data[0].FileClearContent);
            // a result the portal compressed with deflate reads as its text as well
            var deflated = new System.IO.MemoryStream();
            // `leaveOpen` is true so `deflated` stays usable, and disposing the stream flushes the
            // compressed bytes before `ToArray`. The six bytes are "<crm/>" in UTF-8.
            using (var deflate = new System.IO.Compression.DeflateStream(deflated, System.IO.Compression.CompressionMode.Compress, true))
                deflate.Write(System.Text.Encoding.UTF8.GetBytes("<crm/>"), 0, 6);
            var deflateResult = new Sage.EdiPostFront.PasModel.PasResultCrm.PasResultCrm { Compression = Sage.EdiPostFront.PasModels.PasCrmCompression.Deflate, FileContent = Convert.ToBase64String(deflated.ToArray()) };
            Assert.Equal("<crm/>", deflateResult.FileClearContent);

            IEdiPostFrontManager com = manager;
            // Two notices come back for the SIREN, and they are picked out by their `Ensemble`.
            var notices = com.EdiFpocClient.GetLastsForSiren("123456789");
            Assert.Equal(2, notices.Length);
            Assert.Equal("2024-06-03", notices.Single(n => n.Ensemble == "PREV-01").Publication.ToString("yyyy-MM-dd"));

            Assert.Equal("C0001", manager.OAuthHelper.AuthApiCall.Authenticate().CodeOctave);
            Assert.Equal("PF-C0001", manager.OAuthHelper.AuthApiCall.AuthenticatePlatform().Code);

            // Malformed identifiers are refused by the services.
            Assert.Null(pas.RequestCrm("123"));
            Assert.Equal(400, com.LastHttpErrorCode);
            Assert.Null(com.EdiFpocClient.GetLastsForSiren("12345"));
            Assert.Equal(400, com.LastHttpErrorCode);
        }
    }
}
