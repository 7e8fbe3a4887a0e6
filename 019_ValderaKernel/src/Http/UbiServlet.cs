using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Configuration;
using System.Web.SessionState;

namespace Valdera.Kernel.Http
{
    /// <summary>
    /// The HTTP handler mapped to the application's dynamic pages (web.config): the name of the
    /// requested file without its extension is the key of the Handler that processes the request
    /// ("site/defaultsgx.asp" goes to the handler "defaultsgx"); an unknown key gives 404.
    /// </summary>
    public class UbiServlet : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// Processes the requests of one key; it registers itself with the servlet when created.
        /// Spiders of a site share one session, kept by the handler.
        /// </summary>
        public abstract class Handler
        {
            private readonly Dictionary<string, UbiHttpSession> _spiderSessions = new Dictionary<string, UbiHttpSession>();

            protected Handler(UbiServlet servlet, string key)
            {
                Servlet = servlet;
                Key = key;
                lock (_handlers)
                {
                    _handlers[key] = this;
                }
            }

            public UbiServlet Servlet { get; private set; }

            public string Key { get; private set; }

            public abstract void Process(UbiHttpContext httpCx);

            internal UbiHttpSession GetSpiderSession(string siteName, DeviceCaps caps)
            {
                lock (_spiderSessions)
                {
                    UbiHttpSession session;
                    if (!_spiderSessions.TryGetValue(siteName, out session))
                    {
                        session = new UbiHttpSession("spider_" + Key + "_" + siteName, caps, true);
                        _spiderSessions[siteName] = session;
                    }
                    return session;
                }
            }
        }

        private static readonly Dictionary<string, Handler> _handlers = new Dictionary<string, Handler>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Host (and port) the current request was sent to; the machine name outside a request.
        /// </summary>
        public static string WebServerName
        {
            get
            {
                HttpContext context = HttpContext.Current;
                return context != null ? context.Request.Url.Authority : Environment.MachineName;
            }
        }

        /// <summary>
        /// Virtual directory of the web application, e.g. "/sgxdemo" ("/" at the root).
        /// </summary>
        public static string VirtualDirectory
        {
            get { return HttpRuntime.AppDomainAppVirtualPath; }
        }

        public bool IsReusable
        {
            get { return true; }
        }

        /// <summary>
        /// Key of the page repository (master) serving a site: appSetting
        /// "Valdaza.MasterKey.&lt;site&gt;", else "Valdaza.MasterKey".
        /// </summary>
        public virtual string GetValdazaMasterKey(string siteName)
        {
            return WebConfigurationManager.AppSettings["Valdaza.MasterKey." + siteName]
                ?? WebConfigurationManager.AppSettings["Valdaza.MasterKey"];
        }

        public void ProcessRequest(HttpContext context)
        {
            string key = Path.GetFileNameWithoutExtension(context.Request.FilePath);
            Handler handler;
            lock (_handlers)
            {
                _handlers.TryGetValue(key, out handler);
            }
            if (handler == null)
                throw new HttpException(404, "No handler for " + context.Request.FilePath);
            handler.Process(new UbiHttpContext(context));
        }
    }
}
