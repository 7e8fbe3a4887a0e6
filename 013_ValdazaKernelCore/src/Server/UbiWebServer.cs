using System;
using System.Collections.Specialized;
using Valdera.Kernel.Http;

namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// The embedded web server as the page server drives it: 013's WebServer and Connection
    /// serve the requests, and hand them to an IUbiWebServerNotify, whose reply (SendString,
    /// SetHtmlContentType) goes to the connection being served on the calling thread.
    /// </summary>
    public class UbiWebServer : WebServer, IWebServerNotify
    {
        [ThreadStatic]
        private static Connection _current;
        private IUbiWebServerNotify _notify;

        public UbiWebServer()
        {
            base.WebServerNotify = this;
        }

        public new IUbiWebServerNotify WebServerNotify
        {
            set { _notify = value; }
        }

        public void SetHtmlContentType()
        {
            _current.SetHtmlContentType();
        }

        public void SendString(string msg)
        {
            _current.SendString(msg);
        }

        bool IWebServerNotify.OnGet(NameValueCollection getVar, Connection cnx)
        {
            _current = cnx;
            return _notify == null || _notify.OnGet(getVar);
        }

        bool IWebServerNotify.OnPost(NameValueCollection getVar, NameValueCollection postVar, Connection cnx)
        {
            _current = cnx;
            return _notify == null || _notify.OnPost(getVar, postVar);
        }

        bool IWebServerNotify.OnPut(NameValueCollection getPut, string putStr, Connection cnx)
        {
            _current = cnx;
            return _notify == null || _notify.OnPut(getPut, putStr);
        }
    }
}
