// Stand-in for the two outside servers that 008 (PmePaieEdiHelper) calls, on one port:
//  - the payroll data-services REST API: api/tauxat/v1 (AT rates by ticket) and api/bpij/v1 (sick-pay
//    statements: paged list, download);
//  - the EDI portal SOAP service (namespace http://sage.com/EdiPortal/V3.0/): GetDeclarationStatuses.
// It listens on http://127.0.0.1:{port}/ (default 3000, 008's Dev environment), keeps what it is given
// through the stand-in/ routes and answers from it:
//   PUT  stand-in/tauxat/{siret}    JSON array of the siret's rate entries (IdEnvoi, DatePublication, Regime,
//                                   Fraction, Resultat, Compression, FileName, FileContent)
//   POST stand-in/bpij/{siret}      JSON {publication, content}: one statement; answers its fileToken
//   PUT  stand-in/portal/{id}       XML status document of one declaration (<StatusDetails><StatusDetail>...)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PayrollPortalServer
{
    /// <summary>
    /// Holds all state in memory for the life of the process. Each request is read whole and then
    /// routed by its path segments, except that any POST with a SOAPAction header goes to the SOAP
    /// handler before any path check. Answers come from the kept rates, tickets, statements and
    /// status documents. An HttpError sets its own status code, and any other exception becomes a
    /// 400 with its message as plain text. The content of a bearer or SOAP access token is never
    /// checked; the only check is that one is present and not empty.
    /// </summary>
    public class Server : IDisposable
    {
        private const string PortalNs = "http://sage.com/EdiPortal/V3.0/";
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        // One statement a page, so that paging shows with few statements.
        private const int BpijPageSize = 1;

        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, JArray> _rates = new ConcurrentDictionary<string, JArray>();
        private readonly ConcurrentDictionary<string, string> _tickets = new ConcurrentDictionary<string, string>();
        private readonly List<Statement> _statements = new List<Statement>();
        private readonly ConcurrentDictionary<string, XmlDocument> _declarations = new ConcurrentDictionary<string, XmlDocument>();

        private class Statement
        {
            public string Siret;
            public DateTime Publication;
            public string FileToken;
            public string Content;
        }

        private class HttpError : Exception
        {
            public readonly int Code;
            public HttpError(int code, string message) : base(message) { Code = code; }
        }

        public Server(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 3000;
            using (Server server = new Server(port))
            {
                server.Start();
                Console.WriteLine("Payroll API and EDI portal stand-in on http://127.0.0.1:" + port + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            int code = 200;
            string contentType = "application/json; charset=utf-8";
            string answer;
            try
            {
                // Segments are kept as sent: an empty one (a doubled slash) matches no route.
                string[] path = request.Url.AbsolutePath.Substring(1).Split('/');
                if (request.HttpMethod == "POST" && request.Headers["SOAPAction"] != null)
                {
                    contentType = "text/xml; charset=utf-8";
                    answer = Soap(body, out code);
                }
                else if (path[0] == "stand-in" && path.Length == 3)
                    answer = Keep(request.HttpMethod, path[1], path[2], body);
                else if (path.Length >= 3 && path[0] == "api" && path[2] == "v1")
                {
                    string auth = (request.Headers["Authorization"] ?? "").Trim();
                    if (!auth.StartsWith("Bearer ") || auth.Length == "Bearer ".Length)
                        throw new HttpError(401, "Jeton d'accès absent.");
                    if (path[1] == "tauxat")
                        answer = TauxAt(path.Skip(3).ToArray());
                    else if (path[1] == "bpij")
                        answer = Bpij(request, path.Skip(3).ToArray(), ref contentType);
                    else
                        throw new HttpError(404, "Ressource inconnue.");
                }
                else
                    throw new HttpError(404, "Ressource inconnue.");
            }
            catch (HttpError e)
            {
                code = e.Code;
                contentType = "text/plain; charset=utf-8";
                answer = e.Message;
            }
            catch (Exception e)
            {
                code = 400;
                contentType = "text/plain; charset=utf-8";
                answer = e.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = code;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Keep(string method, string what, string key, string body)
        {
            if (what == "tauxat" && method == "PUT")
            {
                _rates[key] = JArray.Parse(body);
                return "{}";
            }
            if (what == "bpij" && method == "POST")
            {
                JObject o = JObject.Parse(body);
                Statement s = new Statement
                {
                    Siret = key,
                    Publication = (DateTime)o["publication"],
                    FileToken = Guid.NewGuid().ToString("N"),
                    Content = (string)o["content"]
                };
                lock (_statements)
                    _statements.Add(s);
                return JsonConvert.SerializeObject(new { fileToken = s.FileToken });
            }
            if (what == "portal" && method == "PUT")
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(body);
                _declarations[key] = doc;
                return "{}";
            }
            throw new HttpError(404, "Ressource inconnue.");
        }

        // crm/{siret} opens a ticket; {ticket} answers the rates kept for its siret, running while there are none.
        private string TauxAt(string[] path)
        {
            if (path.Length == 2 && path[0] == "crm" && path[1] != "")
            {
                string ticket = Guid.NewGuid().ToString("N");
                _tickets[ticket] = path[1];
                return JsonConvert.SerializeObject(new { ticketId = ticket, Parameters = new { Siret = path[1] } });
            }
            if (path.Length == 1 && path[0] != "")
            {
                if (!_tickets.TryGetValue(path[0], out string siret))
                    throw new HttpError(404, "Ticket inconnu : " + path[0]);
                JObject result = new JObject
                {
                    ["ticketId"] = path[0],
                    ["parameters"] = new JObject { ["Siret"] = siret },
                };
                if (_rates.TryGetValue(siret, out JArray data))
                {
                    result["Status"] = "done";
                    result["Count"] = data.Count;
                    result["Data"] = data;
                }
                else
                {
                    result["Status"] = "running";
                    result["Count"] = 0;
                }
                return result.ToString(Newtonsoft.Json.Formatting.None);
            }
            throw new HttpError(404, "Ressource inconnue.");
        }

        // list/{start}/{end}?sirets=..&page=n pages through the statements published in the range;
        // download/{token} answers one statement's text. Both need the declarant's siret.
        private string Bpij(HttpListenerRequest request, string[] path, ref string contentType)
        {
            string declarant = request.Headers["DECLARANT-SIRET"];
            if (string.IsNullOrEmpty(declarant))
                throw new HttpError(400, "En-tête DECLARANT-SIRET absent.");
            if (path.Length == 2 && path[0] == "download")
            {
                Statement found;
                lock (_statements)
                    found = _statements.FirstOrDefault(s => s.FileToken == path[1]);
                if (found == null)
                    throw new HttpError(404, "Fichier inconnu : " + path[1]);
                contentType = "text/plain; charset=utf-8";
                return found.Content;
            }
            if (path.Length != 3 || path[0] != "list")
                throw new HttpError(404, "Ressource inconnue.");
            DateTime start = DateTime.ParseExact(path[1], "yyyyMMdd", CultureInfo.InvariantCulture);
            DateTime end = DateTime.ParseExact(path[2], "yyyyMMdd", CultureInfo.InvariantCulture);
            string[] sirets = (request.QueryString["sirets"] ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            int page = int.Parse(request.QueryString["page"] ?? "1");
            List<Statement> found2;
            lock (_statements)
                found2 = _statements.Where(s => sirets.Contains(s.Siret) && s.Publication.Date >= start && s.Publication.Date <= end)
                                    .OrderBy(s => s.Publication).ToList();
            int countPage = Math.Max(1, (found2.Count + BpijPageSize - 1) / BpijPageSize);
            List<Statement> onPage = found2.Skip((page - 1) * BpijPageSize).Take(BpijPageSize).ToList();
            // Every siret asked for has its entry on the first page, even with no statement.
            var declares = sirets.Where(siret => page == 1 || onPage.Any(s => s.Siret == siret))
                                 .Select(siret => new
                                 {
                                     siret,
                                     status = "OK",
                                     message = (string)null,
                                     bpijItems = onPage.Where(s => s.Siret == siret)
                                                       .Select(s => new { publication = s.Publication, fileToken = s.FileToken })
                                 });
            return JsonConvert.SerializeObject(new
            {
                declarant = new { siret = declarant, declares },
                currentPage = page,
                countPage
            });
        }

        // GetDeclarationStatuses: the status document kept for each id, in a Zip element (base64 of a zip)
        // for ZipXml, as XML for Xml; an id with none gets an entry without StatusDetails.
        private string Soap(string body, out int code)
        {
            XmlDocument envelope = new XmlDocument();
            envelope.LoadXml(body);
            XmlNamespaceManager ns = new XmlNamespaceManager(envelope.NameTable);
            ns.AddNamespace("soap", SoapNs);
            ns.AddNamespace("p", PortalNs);
            XmlNode call = envelope.SelectSingleNode("/soap:Envelope/soap:Body/p:GetDeclarationStatuses", ns);
            string token = envelope.SelectSingleNode("/soap:Envelope/soap:Header/p:AuthenticationHeader/p:AccessToken", ns)?.InnerText;
            string format = call?.SelectSingleNode("p:documentFormat", ns)?.InnerText;
            string fault = call == null ? "Opération inconnue."
                         : string.IsNullOrEmpty(token) ? "Authentification refusée : jeton d'accès absent."
                         : format != "Xml" && format != "ZipXml" ? "Format de document non disponible : " + format
                         : null;
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteStartElement("soap", "Body", SoapNs);
                if (fault != null)
                {
                    w.WriteStartElement("soap", "Fault", SoapNs);
                    w.WriteElementString("faultcode", "soap:Client");
                    w.WriteElementString("faultstring", fault);
                    w.WriteEndElement();
                }
                else
                {
                    w.WriteStartElement("GetDeclarationStatusesResponse", PortalNs);
                    w.WriteStartElement("GetDeclarationStatusesResult", PortalNs);
                    foreach (XmlNode id in call.SelectNodes("p:declarationIds/p:string", ns))
                    {
                        w.WriteStartElement("DeclarationStatusInfo", PortalNs);
                        if (_declarations.TryGetValue(id.InnerText, out XmlDocument doc))
                        {
                            w.WriteStartElement("StatusDetails", PortalNs);
                            if (format == "ZipXml")
                                w.WriteElementString("Zip", PortalNs, Convert.ToBase64String(Zip(doc.DocumentElement.OuterXml)));
                            else
                                doc.DocumentElement.WriteTo(w);
                            w.WriteEndElement();
                        }
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
            code = fault == null ? 200 : 500;
            return sb.ToString();
        }

        private static byte[] Zip(string xml)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                using (Stream entry = zip.CreateEntry("document.xml").Open())
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(xml);
                    entry.Write(bytes, 0, bytes.Length);
                }
                return ms.ToArray();
            }
        }
    }
}
