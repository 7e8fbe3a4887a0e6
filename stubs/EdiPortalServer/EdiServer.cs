// Stand-in for the outside EDI servers (see Program.cs): one HttpListener on 127.0.0.1 that signs
// users in (OpenID discovery, token endpoint with password and refresh grants, JWT access tokens
// checked on every call), gives send rights and upload locations, stores uploaded blobs, registers
// declarations and answers the portal, PAS, FPOC and authentication API queries from its stores.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EdiPortalServer
{
    public class EdiServer : IDisposable
    {
        /// <summary>The key the authentication API expects in X-API-Key (the Localhost one).</summary>
        public const string ApiKey = "YOUR_DEV_QA_API_KEY";

        public class Account
        {
            public string Login, Password, Email, DisplayName, CodeOctave, PlatformCode;
            public bool CanSeeReport;
            public HashSet<string> Rights = new HashSet<string>();
        }

        public class Registered
        {
            public string IdEnvoi, TypeFlux, CodeOctave, Login, Content;
            public bool Accountant;
            public JObject Meta;
            public DateTime DateReception;
        }

        public class Notice
        {
            public string SiretDeclarant, Siren, Nic, Ensemble, Producteur, Porteur, XmlContent;
            public DateTime Publication, Production;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly RSACryptoServiceProvider _rsa = new RSACryptoServiceProvider(2048);
        private readonly byte[] _secret = Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray();
        private readonly ConcurrentDictionary<string, Tuple<Account, string, string>> _refreshTokens = new ConcurrentDictionary<string, Tuple<Account, string, string>>();
        private readonly ConcurrentDictionary<string, string> _crms = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _tickets = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, Tuple<Account, System.Collections.Specialized.NameValueCollection>> _codes = new ConcurrentDictionary<string, Tuple<Account, System.Collections.Specialized.NameValueCollection>>();

        public string Root { get; }
        public List<Account> Accounts { get; } = new List<Account>();
        public ConcurrentDictionary<string, string> Blobs { get; } = new ConcurrentDictionary<string, string>();
        public List<Registered> Declarations { get; } = new List<Registered>();
        public List<Notice> Notices { get; } = new List<Notice>();
        /// <summary>PAS rate records by SIRET: regime, fraction, rate.</summary>
        public Dictionary<string, List<string[]>> PasRates { get; } = new Dictionary<string, List<string[]>>();

        /// <summary>The public half of the key that encrypts the customer code in SageID tokens.</summary>
        public string PublicKeyXml => _rsa.ToXmlString(false);

        public EdiServer(int port)
        {
            Root = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Root);
            Seed();
        }

        private void Seed()
        {
            Accounts.Add(new Account { Login = "alice", Password = "alice-pwd", Email = "alice@cabinet.test", DisplayName = "Alice Martin", CodeOctave = "C0001", PlatformCode = "PF-C0001", CanSeeReport = true, Rights = { "EdiDsn", "EdiTva", "EdiAuth_RD", "Fpoc" } });
            Accounts.Add(new Account { Login = "bob", Password = "bob-pwd", Email = "bob@cabinet.test", DisplayName = "Bob Durand", CodeOctave = "C0001", PlatformCode = "PF-C0001", Rights = { "EdiTva" } });
            Accounts.Add(new Account { Login = "carol", Password = "carol-pwd", Email = "carol@neuf.test", DisplayName = "Carol Petit" });
            Notices.Add(new Notice { SiretDeclarant = "12345678900011", Siren = "123456789", Nic = "00011", Ensemble = "PREV-01", Producteur = "Prevoyance A", Porteur = "Groupe A", Publication = new DateTime(2024, 1, 10), Production = new DateTime(2024, 1, 8), XmlContent = "<fpoc v=\"1\"/>" });
            Notices.Add(new Notice { SiretDeclarant = "12345678900011", Siren = "123456789", Nic = "00011", Ensemble = "PREV-01", Producteur = "Prevoyance A", Porteur = "Groupe A", Publication = new DateTime(2024, 6, 3), Production = new DateTime(2024, 6, 1), XmlContent = "<fpoc v=\"2\"/>" });
            Notices.Add(new Notice { SiretDeclarant = "12345678900011", Siren = "123456789", Nic = "00029", Ensemble = "MUT-07", Producteur = "Mutuelle B", Porteur = "Mutuelle B", Publication = new DateTime(2024, 3, 15), Production = new DateTime(2024, 3, 14), XmlContent = "<fpoc v=\"1\"/>" });
            Notices.Add(new Notice { SiretDeclarant = "98765432100017", Siren = "987654321", Nic = "00017", Ensemble = "PREV-02", Producteur = "Prevoyance C", Porteur = "Groupe C", Publication = new DateTime(2024, 2, 1), Production = new DateTime(2024, 1, 30), XmlContent = "<fpoc v=\"1\"/>" });
            PasRates["12345678900011"] = new List<string[]> { new[] { "general", "1", "7.5" }, new[] { "agricole", "2", "4.2" } };
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await _listener.GetContextAsync().ConfigureAwait(false); }
                    catch { break; }
                    var _ = Task.Run(() => Handle(ctx));
                }
            });
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch { }
        }

        private class Reply : Exception
        {
            public int Status; public object Body;
            public Reply(int status, object body) { Status = status; Body = body; }
        }

        private static Reply Fail(int status, string message) => new Reply(status, new { Message = message });

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var raw = req.RawUrl;
            var q = raw.IndexOf('?');
            var path = Regex.Replace(q < 0 ? raw : raw.Substring(0, q), "/+", "/");
            var query = Parse(q < 0 ? string.Empty : raw.Substring(q + 1));
            string body;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            int status = 200;
            object result;
            try
            {
                result = Route(req, path, query, body, ctx.Response, ref status);
            }
            catch (Reply r) { status = r.Status; result = r.Body; }
            catch (Exception ex) { status = 500; result = new { Message = ex.Message }; }
            var bytes = result == null ? new byte[0] : Encoding.UTF8.GetBytes(result as string ?? JsonConvert.SerializeObject(result));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = (result as string)?.StartsWith("<html") == true ? "text/html; charset=utf-8" : "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private object Route(HttpListenerRequest req, string path, System.Collections.Specialized.NameValueCollection query, string body, HttpListenerResponse response, ref int status)
        {
            var p = path.ToLowerInvariant();
            // Sign-in provider (authority = Edi Online root)
            if (p == "/.well-known/openid-configuration")
                return new { issuer = Root, authorization_endpoint = Root + "connect/authorize", token_endpoint = Root + "connect/token", userinfo_endpoint = Root + "connect/userinfo", jwks_uri = Root + "connect/jwks", grant_types_supported = new[] { "authorization_code", "password", "refresh_token" } };
            if (p == "/connect/authorize")
                return SignInPage(req, query, body, response, ref status);
            // The key set is always empty, because tokens here are signed with HS256 under a
            // secret made for each server instance; an OpenID provider publishes here the keys
            // that check its signatures. The discovery document above also leaves out
            // response_types_supported, subject_types_supported and
            // id_token_signing_alg_values_supported, which OpenID Connect Discovery requires.
            if (p == "/connect/jwks")
                return new { keys = new object[0] };
            if (p == "/connect/token")
                return Token(Parse(body), ref status);
            if (p == "/connect/userinfo")
            {
                var a = Bearer(req);
                return new { sub = a.Login, email = a.Email, name = a.DisplayName };
            }
            // Blob storage
            if (p.StartsWith("/devstoreaccount1/"))
                return PutBlob(req, path, query, body, response, ref status);
            // EDI front
            if (p == "/api/ediauthorizations/isauthorized")
            {
                Authorize(req, null);
                return "true";
            }
            if (p == "/api/ediauthorizations")
            {
                var a = Authorize(req, null);
                var blobPath = "/devstoreaccount1/declarations/" + a.CodeOctave + "/" + Guid.NewGuid().ToString("N") + ".txt";
                var se = DateTime.UtcNow.AddMinutes(15).ToString("yyyy-MM-ddTHH:mm:ssZ");
                return new { DeclarationPath = Root.TrimEnd('/') + blobPath + "?sv=2020-08-04&sr=b&sp=cw&se=" + Uri.EscapeDataString(se) + "&sig=" + Uri.EscapeDataString(Sign(blobPath + "|" + se)) };
            }
            var odata = Regex.Match(path, "^/odata/(Acc)?(\\w+)s$");
            if (odata.Success && req.HttpMethod == "POST")
            {
                status = 201;
                return Register(req, odata.Groups[2].Value, odata.Groups[1].Success, body);
            }
            // Portal and Edi Online
            if (p == "/oauthclient/registeraccount/getclientuserinfos")
            {
                var a = Bearer(req);
                return new { IsAClient = a.CodeOctave != null, IsActif = a.CodeOctave != null, FirstName = a.DisplayName.Split(' ')[0], a.DisplayName, a.Email, a.CodeOctave, ActivatedResult = a.CodeOctave != null ? "activated" : "not_registered" };
            }
            if (p == "/oauthclient/clientusers/getusers")
            {
                var a = Bearer(req);
                return JsonConvert.SerializeObject(string.Join(";", Accounts.Where(x => x.CodeOctave != null && x.CodeOctave == a.CodeOctave).Select(x => x.Email)));
            }
            if (p == "/oauthclient/dsn/getindicatorbyperiodsiren")
                return Indicators(Bearer(req), query);
            if (p == "/oauthclient/url/getUrlConnectToEdiOnline".ToLowerInvariant())
                return JsonConvert.SerializeObject(Root + "Connect?ticket=" + Ticket(Bearer(req)) + "&");
            if (p == "/oauthclient/url/getUrlConnectToEdiOnlineDsnWithFilter".ToLowerInvariant())
            {
                var a = Bearer(req);
                return JsonConvert.SerializeObject(Root + "Dsn?filters=" + query["filters"] + "&StartDate=" + query["StartDate"] + "&EndDate=" + query["EndDate"] + "&Siren=" + query["Siren"] + "&ticket=" + Ticket(a) + "&");
            }
            // PAS
            if (p == "/api/pas/v1/crm")
            {
                Authorize(req, "EdiAuth_RD");
                var siret = query["siret"] ?? string.Empty;
                if (!Regex.IsMatch(siret, "^\\d{14}$")) throw Fail(400, "SIRET invalide : " + siret);
                var id = Guid.NewGuid().ToString("N");
                _crms[id] = siret;
                return new { Parameters = new { Siret = siret }, CrmID = id };
            }
            var crm = Regex.Match(path, "^/api/pas/v1/crm/(\\w+)$");
            if (crm.Success)
            {
                Authorize(req, "EdiAuth_RD");
                if (!_crms.TryGetValue(crm.Groups[1].Value, out var siret)) throw Fail(404, "CRM inconnu");
                var data = (PasRates.TryGetValue(siret, out var rates) ? rates : new List<string[]>()).Select((r, i) => new
                {
                    IdEnvoi = crm.Groups[1].Value + "-" + (i + 1),
                    DatePublication = DateTime.Today.ToString("s"),
                    Regime = r[0],
                    Fraction = r[1],
                    Resultat = "disponible",
                    Compression = "gzip",
                    FileName = "crm_" + siret + "_" + r[1] + ".xml",
                    FileContent = Gzip("<crm siret=\"" + siret + "\" regime=\"" + r[0] + "\" fraction=\"" + r[1] + "\" taux=\"" + r[2] + "\"/>")
                }).ToList();
                return new { Parameters = new { Siret = siret }, Status = "done", CrmID = crm.Groups[1].Value, Count = data.Count, Data = data };
            }
            // FPOC
            var fpoc = Regex.Match(path, "^/api/fpocs/LastsForSiren/(.*)$", RegexOptions.IgnoreCase);
            if (fpoc.Success)
            {
                Authorize(req, "Fpoc");
                var siren = fpoc.Groups[1].Value;
                if (!Regex.IsMatch(siren, "^\\d{9}$")) throw Fail(400, "SIREN invalide : " + siren);
                return Notices.Where(n => n.Siren == siren).GroupBy(n => n.Nic + "|" + n.Ensemble).Select(g => g.OrderByDescending(n => n.Publication).First())
                    .Select(n => new { n.SiretDeclarant, n.Siren, n.Nic, n.Ensemble, Publication = n.Publication.ToString("s"), Production = n.Production.ToString("s"), n.Producteur, n.Porteur, n.XmlContent }).ToArray();
            }
            // Authentication API
            if (p.StartsWith("/api/ediauthenticate"))
            {
                if (req.Headers["X-API-Key"] != ApiKey) throw Fail(401, "Clé d'API invalide");
                var a = Authorize(req, "EdiAuth_RD");
                if (p == "/api/ediauthenticate/clientplatform")
                    return new { Code = a.PlatformCode };
                if (query.AllKeys.Contains(null) && query.GetValues(null).Contains("canread") && !a.CanSeeReport)
                    throw Fail(403, "Consultation non autorisée");
                return new { a.CodeOctave, eMail = a.Email, DeclarationRight = new { CanSeeRepport = a.CanSeeReport, ConsultationRight = a.CanSeeReport ? 1 : 2 } };
            }
            throw Fail(404, "Not found: " + path);
        }

        private object Token(System.Collections.Specialized.NameValueCollection form, ref int status)
        {
            var clientId = form["client_id"];
            if (string.IsNullOrEmpty(clientId)) throw new Reply(400, new { error = "invalid_client" });
            Account account;
            string scope;
            switch (form["grant_type"])
            {
                case "password":
                    account = Accounts.FirstOrDefault(a => a.Login == form["username"] && a.Password == form["password"]);
                    scope = form["scope"];
                    break;
                // code_challenge_method is never read. A challenge is always compared with the
                // base64url SHA-256 of the verifier, so a sign-in made with the plain method of
                // RFC 7636 ends in invalid_grant here.
                case "authorization_code":
                    // The code is used once, by the client and redirect it was given to, with the
                    // PKCE verifier matching the challenge of the sign-in request.
                    if (form["code"] == null || !_codes.TryRemove(form["code"], out var signIn) || signIn.Item2["client_id"] != clientId || signIn.Item2["redirect_uri"] != form["redirect_uri"]
                        || (signIn.Item2["code_challenge"] != null && B64(SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(form["code_verifier"] ?? string.Empty))) != signIn.Item2["code_challenge"]))
                        throw new Reply(400, new { error = "invalid_grant" });
                    account = signIn.Item1;
                    scope = signIn.Item2["scope"];
                    var issued = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    // The id_token is signed with HS256 under this server's own secret. OpenID
                    // Connect Core keys HS256 ID tokens with the client's client_secret, so a
                    // client that checks the token with its secret finds the signature wrong. The
                    // id_token lives 300 seconds, against 3600 for the access token.
                    var idHeader = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
                    var idPayload = B64(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { iss = Root, sub = account.Login, aud = clientId, nonce = signIn.Item2["nonce"], email = account.Email, name = account.DisplayName, iat = issued, exp = issued + 300 })));
                    var codeRefresh = Guid.NewGuid().ToString("N");
                    _refreshTokens[codeRefresh] = Tuple.Create(account, clientId, scope);
                    return new { id_token = idHeader + "." + idPayload + "." + B64(Hmac(idHeader + "." + idPayload)), access_token = Jwt(account, clientId, scope), token_type = "Bearer", expires_in = 3600, refresh_token = codeRefresh, scope };
                case "refresh_token":
                    // Each refresh token is used once: a new one is given with each answer.
                    if (form["refresh_token"] == null || !_refreshTokens.TryRemove(form["refresh_token"], out var held) || held.Item2 != clientId)
                        throw new Reply(400, new { error = "invalid_grant" });
                    account = held.Item1;
                    scope = held.Item3;
                    break;
                default:
                    throw new Reply(400, new { error = "unsupported_grant_type" });
            }
            if (account == null) throw new Reply(400, new { error = "invalid_grant" });
            var refresh = Guid.NewGuid().ToString("N");
            _refreshTokens[refresh] = Tuple.Create(account, clientId, scope);
            return new { access_token = Jwt(account, clientId, scope), token_type = "Bearer", expires_in = 3600, refresh_token = refresh, scope };
        }

        /// <summary>
        /// The sign-in page: GET shows the form for the authorization request; POST checks the
        /// login and password and sends the browser back to redirect_uri with a one-time code.
        /// </summary>
        private object SignInPage(HttpListenerRequest req, System.Collections.Specialized.NameValueCollection query, string body, HttpListenerResponse response, ref int status)
        {
            if (req.HttpMethod == "GET")
            {
                if (query["response_type"] != "code" || string.IsNullOrEmpty(query["client_id"]) || string.IsNullOrEmpty(query["redirect_uri"]))
                    throw new Reply(400, new { error = "invalid_request" });
                var request = req.RawUrl.Substring(req.RawUrl.IndexOf('?') + 1);
                return "<html><body><form method=\"post\"><input type=\"hidden\" name=\"request\" value=\"" + WebUtility.HtmlEncode(request) + "\"/>"
                    + "<input name=\"login\"/><input name=\"password\" type=\"password\"/><button>Connexion</button></form></body></html>";
            }
            var form = Parse(body);
            var authorize = Parse(form["request"] ?? string.Empty);
            var account = Accounts.FirstOrDefault(a => a.Login == form["login"] && a.Password == form["password"]);
            if (account == null)
                return "<html><body>Identifiant ou mot de passe incorrect.</body></html>";
            var code = Guid.NewGuid().ToString("N");
            _codes[code] = Tuple.Create(account, authorize);
            // The code and state are always added after a '?'. OAuth 2.0 adds them to any query
            // the redirect URI already has, so here a redirect_uri with its own query gets a
            // second '?'.
            response.AddHeader("Location", authorize["redirect_uri"] + "?code=" + code + "&state=" + Uri.EscapeDataString(authorize["state"] ?? string.Empty) + "&scope=" + Uri.EscapeDataString(authorize["scope"] ?? string.Empty));
            status = 302;
            return null;
        }

        private string Jwt(Account account, string clientId, string scope)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var header = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            var payload = B64(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { iss = Root, sub = account.Login, aud = clientId, scope, email = account.Email, iat = now, exp = now + 3600, jti = Guid.NewGuid() })));
            return header + "." + payload + "." + B64(Hmac(header + "." + payload));
        }

        /// <summary>The account of a valid, unexpired access token.</summary>
        private Account CheckJwt(string token)
        {
            var parts = (token ?? string.Empty).Split('.');
            if (parts.Length != 3 || B64(Hmac(parts[0] + "." + parts[1])) != parts[2]) throw Fail(401, "Jeton invalide");
            var payload = JObject.Parse(Encoding.UTF8.GetString(FromB64(parts[1])));
            if ((long)payload["exp"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds()) throw Fail(401, "Jeton expiré");
            return Accounts.First(a => a.Login == (string)payload["sub"]);
        }

        private Account Bearer(HttpListenerRequest req)
        {
            var auth = req.Headers["Authorization"] ?? string.Empty;
            if (!auth.StartsWith("Bearer ")) throw Fail(401, "Authentification requise");
            return CheckJwt(auth.Substring(7));
        }

        /// <summary>
        /// Checks either credential form the clients send: Bearer token with X-EDIAUTH-TYPEFLUX and
        /// X-EDIAUTH-ASCUSTOMER, or Basic base64(JSON {CodeOctave, TypeFlux, TokenSSO}) where the
        /// customer code is plain or RSA-OAEP encrypted with PublicKeyXml. The account must hold the
        /// customer code and the right to the flux type (the given one when not null).
        /// </summary>
        private Account Authorize(HttpListenerRequest req, string expectedTypeFlux)
        {
            var auth = req.Headers["Authorization"] ?? string.Empty;
            Account account;
            string typeFlux, customer;
            if (auth.StartsWith("Bearer "))
            {
                account = CheckJwt(auth.Substring(7));
                typeFlux = req.Headers["X-EDIAUTH-TYPEFLUX"];
                customer = req.Headers["X-EDIAUTH-ASCUSTOMER"] ?? account.CodeOctave;
            }
            else if (auth.StartsWith("Basic "))
            {
                JObject credential;
                try { credential = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6)))); }
                catch { throw Fail(401, "Identifiants illisibles"); }
                var sso = (string)credential["TokenSSO"] ?? string.Empty;
                account = CheckJwt(sso.StartsWith("Bearer ") ? sso.Substring(7) : sso);
                typeFlux = (string)credential["TypeFlux"];
                customer = (string)credential["CodeOctave"];
                try { customer = Encoding.UTF8.GetString(_rsa.Decrypt(Convert.FromBase64String(customer), true)); }
                catch { /* plain customer code */ }
            }
            else throw Fail(401, "Authentification requise");
            if (expectedTypeFlux != null && typeFlux != expectedTypeFlux) throw Fail(401, "Type de flux attendu : " + expectedTypeFlux);
            if (account.CodeOctave == null || customer != account.CodeOctave) throw Fail(401, "Code client inconnu pour cet utilisateur");
            if (!account.Rights.Contains(typeFlux ?? string.Empty)) throw Fail(403, "Droit d'envoi refusé pour le flux " + typeFlux);
            return account;
        }

        private object PutBlob(HttpListenerRequest req, string path, System.Collections.Specialized.NameValueCollection query, string body, HttpListenerResponse response, ref int status)
        {
            // A blob is read here without any signature, whereas Azure Blob Storage refuses an
            // anonymous read from a private container.
            if (req.HttpMethod == "GET")
            {
                if (!Blobs.TryGetValue(path, out var content)) throw new Reply(404, null);
                return content;
            }
            // HEAD, DELETE and the other blob operations that Azure serves all get 405 here.
            if (req.HttpMethod != "PUT") throw new Reply(405, null);
            var se = query["se"];
            // The SAS check is this server's own HMAC of the path and the expiry. It never reads
            // sv, sr or sp, so the cw permissions in the issued URL limit nothing. Azure Storage
            // signs a defined string-to-sign and enforces the permissions the URL lists.
            if (se == null || query["sig"] != Sign(path + "|" + se) || DateTime.Parse(se).ToUniversalTime() < DateTime.UtcNow)
                throw new Reply(403, null);
            if (req.Headers["x-ms-blob-type"] != "BlockBlob") throw new Reply(400, null);
            Blobs[path] = body;
            response.AddHeader("ETag", "\"0x" + DateTime.UtcNow.Ticks.ToString("X") + "\"");
            response.AddHeader("Last-Modified", DateTime.UtcNow.ToString("R"));
            response.AddHeader("x-ms-request-id", Guid.NewGuid().ToString());
            response.AddHeader("x-ms-version", req.Headers["x-ms-version"] ?? "2020-08-04");
            response.AddHeader("x-ms-request-server-encrypted", "true");
            status = 201;
            return null;
        }

        private object Register(HttpListenerRequest req, string typeFlux, bool accountant, string body)
        {
            var account = Bearer(req);
            if (!account.Rights.Contains(typeFlux)) throw new Reply(403, new { Error = new { Message = "Droit d'envoi refusé pour le flux " + typeFlux } });
            JObject meta;
            try { meta = JObject.Parse(body); }
            catch { throw new Reply(400, new { Error = new { Message = "Métadonnées illisibles" } }); }
            var location = (string)meta["DeclarationLocation"] ?? string.Empty;
            var blobPath = location.StartsWith(Root) ? location.Substring(Root.Length - 1).Split('?')[0] : string.Empty;
            if (!Blobs.TryGetValue(blobPath, out var content))
                throw new Reply(400, new { Error = new { Message = "Aucun fichier déposé à l'emplacement " + location } });
            var registered = new Registered { IdEnvoi = Guid.NewGuid().ToString(), TypeFlux = typeFlux, CodeOctave = account.CodeOctave, Login = account.Login, Accountant = accountant, Meta = meta, Content = content, DateReception = DateTime.Now };
            lock (Declarations) Declarations.Add(registered);
            return new { registered.IdEnvoi };
        }

        /// <summary>The DSN received for the customer and SIREN in [StartDate, EndDate), by send mode.</summary>
        private object Indicators(Account account, System.Collections.Specialized.NameValueCollection query)
        {
            var start = DateTime.Parse(query["StartDate"]);
            var end = DateTime.Parse(query["EndDate"]);
            var siren = query["Siren"] ?? string.Empty;
            lock (Declarations)
            {
                return Declarations.Where(d => d.TypeFlux == "EdiDsn" && d.CodeOctave == account.CodeOctave && d.DateReception >= start && d.DateReception < end
                        && ((string)d.Meta.SelectToken("EntrepriseDeclare.Siret") ?? string.Empty).StartsWith(siren))
                    .GroupBy(d => (string)d.Meta["Mode"] == "1" || (string)d.Meta["Mode"] == "Test" ? 1 : 0)
                    .Select(g => new { Nature = 0, Status = 0, SendMode = g.Key, Count = g.Count() }).ToArray();
            }
        }

        /// <summary>
        /// Form or query text to values (System.Web's parser would take over the host's
        /// configuration when the server runs inside another program).
        /// </summary>
        private static System.Collections.Specialized.NameValueCollection Parse(string text)
        {
            var values = new System.Collections.Specialized.NameValueCollection();
            foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                string Decode(string v) => Uri.UnescapeDataString(v.Replace('+', ' '));
                values.Add(i < 0 ? null : Decode(pair.Substring(0, i)), Decode(i < 0 ? pair : pair.Substring(i + 1)));
            }
            return values;
        }

        private string Ticket(Account account)
        {
            var ticket = Guid.NewGuid().ToString("N");
            _tickets[ticket] = account.Login;
            return ticket;
        }

        private byte[] Hmac(string data)
        {
            using (var h = new HMACSHA256(_secret)) return h.ComputeHash(Encoding.UTF8.GetBytes(data));
        }

        private string Sign(string data) => Convert.ToBase64String(Hmac(data));

        private static string B64(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static byte[] FromB64(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
        }

        private static string Gzip(string text)
        {
            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    gz.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }
}
