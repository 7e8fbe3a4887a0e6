// Stand-in for the EvleRa portal's web service (SOAP 1.1, namespace http://portal.example/Portal/V3.0/), which
// the archives (001) call through EvleRaService: GetStandardSummaries, GetApplicationNames and
// GetArchiveAuthorization. It listens on http://127.0.0.1:{port}/ (default 58190; any path takes the SOAP calls),
// keeps what it is given through the stand-in/ routes and answers from it:
//   PUT stand-in/summaries        <StandardSummaries> of <StandardSummary ApplicationName ApplicationCode Version
//                                 Description CreationDate PeriodType><SubSummaries><SubSummary><Name/><Filename/>...
//   PUT stand-in/applications     <ApplicationNames> of <ApplicationName LongName Code Version/>
//   PUT stand-in/accounts/{login} the account's password (text)
// GetArchiveAuthorization checks the SOAP AuthenticationHeader: the login must be an account's, and its Signature
// the Base64 MD5 of login + Seed + OperationKey + password; otherwise the archive is refused (RejectedBySage).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace EvleRaPortalServer
{
    public class Server : IDisposable
    {
        private static readonly XNamespace Portal = "http://portal.example/Portal/V3.0/";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, XElement> _given = new Dictionary<string, XElement>();
        private readonly Dictionary<string, string> _accounts = new Dictionary<string, string>();

        public Server(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 58190;
            using (Server server = new Server(port))
            {
                server.Start();
                Console.WriteLine("EvleRa portal stand-in on http://127.0.0.1:" + port + "/");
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
            string answer = "";
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            try
            {
                lock (_given)
                {
                    if (request.HttpMethod == "POST" && request.Headers["SOAPAction"] != null)
                        answer = Envelope(Call(request.Headers["SOAPAction"].Trim('"'), XDocument.Parse(body)));
                    else if (request.HttpMethod == "PUT" && path[0] == "stand-in" && path.Length == 2)
                        _given[path[1]] = XElement.Parse(body);
                    else if (request.HttpMethod == "PUT" && path[0] == "stand-in" && path.Length == 3 && path[1] == "accounts")
                        _accounts[path[2]] = body;
                    else
                        code = 404;
                }
            }
            catch (Exception ex)
            {
                code = 500;
                answer = Envelope(new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message)));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = code;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string Envelope(XElement content)
        {
            return new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", content))).ToString();
        }

        private XElement Call(string action, XDocument request)
        {
            string method = action.Substring(action.LastIndexOf('/') + 1);
            object result;
            switch (method)
            {
                case "GetStandardSummaries":
                case "GetApplicationNames":
                    XElement given;
                    _given.TryGetValue(method == "GetStandardSummaries" ? "summaries" : "applications", out given);
                    result = given == null ? Enumerable.Empty<XElement>() : given.Elements().Select(InPortalNamespace);
                    break;
                case "GetArchiveAuthorization":
                    result = Authorize(request.Descendants(Portal + "AuthenticationHeader").FirstOrDefault(), request.Descendants(Portal + "archiveInfo").Single());
                    break;
                default:
                    throw new InvalidOperationException("Unknown web method " + method);
            }
            return new XElement(Portal + (method + "Response"), new XElement(Portal + (method + "Result"), result));
        }

        private static XElement InPortalNamespace(XElement element)
        {
            return new XElement(Portal + element.Name.LocalName, element.Attributes(), element.Elements().Select(InPortalNamespace), element.HasElements ? null : element.Value);
        }

        /// <summary>The result's elements: the archive authorized for a known login whose signature holds, refused otherwise.</summary>
        private IEnumerable<XElement> Authorize(XElement header, XElement archiveInfo)
        {
            Func<XElement, string, string> value = (parent, name) => parent == null ? null : (string)parent.Element(Portal + name);
            string login = value(header, "Login"), seed = value(header, "Seed"), operation = value(header, "OperationKey");
            string password;
            bool known = login != null && _accounts.TryGetValue(login, out password)
                && value(header, "Signature") == Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(login + seed + operation + password)));
            var result = new List<XElement>
            {
                new XElement(Portal + "AuthorizationInfo", value(header, "Method") ?? "SageMD5V1"),
                new XElement(Portal + "PortalLogin", login),
                new XElement(Portal + "OperationKey", operation),
                new XElement(Portal + "Seed", Guid.NewGuid().ToString("N")),
                new XElement(Portal + "AuthorizationStamp", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")),
                new XElement(Portal + "ArchiveId", value(archiveInfo, "ArchiveId")),
                new XElement(Portal + "PortalName", value(archiveInfo, "OpCoCode")),
                new XElement(Portal + "Status", known ? "AuthorizedBySage" : "RejectedBySage"),
            };
            if (known)
                result.Add(new XElement(Portal + "ArchiveKey", Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(value(archiveInfo, "ArchiveId") + value(archiveInfo, "DocumentHash"))))));
            else
                result.Add(new XElement(Portal + "ErrorMessage", "Identifiant ou mot de passe du portail incorrect (" + login + ")"));
            return result;
        }
    }
}
