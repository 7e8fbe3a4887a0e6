using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Http
{
    /// <summary>
    /// One request as the kernel's handlers see it, over the ASP.NET HttpContext: arguments,
    /// cookies, the kernel session, and the response.
    /// </summary>
    public class UbiHttpContext
    {
        private readonly HttpContext _context;

        public UbiHttpContext(HttpContext context)
        {
            _context = context;
        }

        public HttpRequest Request
        {
            get { return _context.Request; }
        }

        /// <summary>
        /// The kernel session of the browser, or null before CreateSession.
        /// </summary>
        public UbiHttpSession Session
        {
            get { return UbiHttpSession.From(_context.Session); }
        }

        /// <summary>
        /// Creates the kernel session of the request (spiders get their site's shared session)
        /// and keeps it in the ASP.NET session.
        /// </summary>
        public UbiHttpSession CreateSession(UbiServlet.Handler handler, DeviceCaps caps, string siteName, bool isSpider)
        {
            UbiHttpSession session = isSpider
                ? handler.GetSpiderSession(siteName, caps)
                : new UbiHttpSession(_context.Session.SessionID, caps, false);
            _context.Session[UbiHttpSession.SessionItemName] = session;
            return session;
        }

        /// <summary>
        /// The folder of the requested page in the application: "site" for "~/site/defaultsgx.asp".
        /// </summary>
        public string SiteName
        {
            get { return VirtualPathUtility.GetDirectory(Request.AppRelativeCurrentExecutionFilePath).Trim('~', '/'); }
        }

        /// <summary>The ASP.NET session id.</summary>
        public string SessionId
        {
            get { return _context.Session.SessionID; }
        }

        /// <summary>The key of the kernel session (the session id, or the spiders' shared key).</summary>
        public string SessionKey
        {
            get
            {
                UbiHttpSession session = Session;
                return session != null ? session.Key : SessionId;
            }
        }

        public UbiHttpSession.Context GetContext(string key)
        {
            UbiHttpSession session = Session;
            return session != null ? session.GetContext(key) : null;
        }

        public object GetSessionVar(string key)
        {
            return _context.Session != null ? _context.Session[key] : null;
        }

        public void AbandonSession()
        {
            _context.Session.Abandon();
        }

        /// <summary>The argument from the query string, else from the posted form, else defValue.</summary>
        public string StringArg(string arg, string defValue)
        {
            return Request.QueryString[arg] ?? Request.Form[arg] ?? defValue;
        }

        public string StringArg(string arg)
        {
            return StringArg(arg, null);
        }

        public NameValueCollection QueryStringValues
        {
            get { return Request.QueryString; }
        }

        public NameValueCollection FormValues
        {
            get { return Request.Form; }
        }

        public string RequestQueryString
        {
            get { return Request.QueryString.ToString(); }
        }

        public string RequestUrl
        {
            get { return Request.Url.AbsoluteUri; }
        }

        /// <summary>The path of the page being processed, without its query.</summary>
        public string DefaultPath
        {
            get { return Request.FilePath; }
        }

        public string UserAgent
        {
            get { return Request.UserAgent; }
        }

        public string AcceptLanguage
        {
            get { return Request.Headers["Accept-Language"]; }
        }

        public bool IsSecure
        {
            get { return Request.IsSecureConnection; }
        }

        /// <summary>
        /// The request's cookie, or, when it is to be written, the response's cookie of that name
        /// (starting from the request's value).
        /// </summary>
        public HttpCookie GetCookie(string name, bool isWritable)
        {
            HttpCookie requestCookie = Request.Cookies.Get(name);
            if (!isWritable)
                return requestCookie;
            HttpCookie cookie = _context.Response.Cookies.Get(name);
            if (cookie == null)
            {
                cookie = new HttpCookie(name);
                if (requestCookie != null)
                    cookie.Value = requestCookie.Value;
                _context.Response.Cookies.Add(cookie);
            }
            return cookie;
        }

        public string ReadCookie(string cookieName, string name, string defVal)
        {
            HttpCookie cookie = Request.Cookies.Get(cookieName);
            return (cookie != null ? cookie.Values[name] : null) ?? defVal;
        }

        public void WriteCookie(string cookieName, string key, string value)
        {
            GetCookie(cookieName, true).Values[key] = value;
        }

        public void Write(string st)
        {
            _context.Response.Write(st);
        }

        public Stream OutputStream
        {
            get { return _context.Response.OutputStream; }
        }

        public void Flush()
        {
            _context.Response.Flush();
        }

        /// <summary>The response is complete: the rest of the pipeline is skipped up to EndRequest.</summary>
        public void Close()
        {
            _context.ApplicationInstance.CompleteRequest();
        }

        public void Redirect(string url)
        {
            _context.Response.Redirect(url, false);
        }

        public bool IsRedirected
        {
            get { return _context.Response.IsRequestBeingRedirected; }
        }

        /// <summary>The expiry date of the response; none when null.</summary>
        public UbiTimestamp Expires
        {
            set
            {
                if (value != null)
                    _context.Response.ExpiresAbsolute = value.DateTime;
            }
        }

        public string ContentType
        {
            set { _context.Response.ContentType = value; }
        }

        public void SetResponseHeader(string headerName, string headerValue)
        {
            _context.Response.AppendHeader(headerName, headerValue);
        }

        /// <summary>
        /// Sends a local file as an attachment, its content type from its extension; a given
        /// encoding is announced as its charset.
        /// </summary>
        public void Download(string fileName, Encoding encoding)
        {
            HttpResponse response = _context.Response;
            response.Clear();
            response.ContentType = MimeMapping.GetMimeMapping(fileName);
            if (encoding != null)
                response.Charset = encoding.WebName;
            response.AppendHeader("Content-Disposition", "attachment; filename=\"" + Path.GetFileName(fileName) + "\"");
            response.WriteFile(fileName);
        }
    }
}
