using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;

namespace Valdera.Kernel.Http
{
    /// <summary>
    /// Base of the web application class (Global.asax): hands the request and session events to
    /// the filters registered with RegisterHttpApplicationFilter, in their order of registration.
    /// </summary>
    public class UbiHttpApplication : HttpApplication
    {
        /// <summary>
        /// A filter receives the application's events with the application, the request and its
        /// context (request and context are null in Session_End, which runs outside a request).
        /// </summary>
        public interface SbfHttpApplicationFilter
        {
            void Application_BeginRequest(UbiHttpApplication app, HttpRequest request, HttpContext context, object sender, EventArgs e);
            void Application_AcquireRequestState(UbiHttpApplication app, HttpRequest request, HttpContext context, object sender, EventArgs e);
            void Application_PreSendRequestHeaders(UbiHttpApplication app, HttpRequest request, HttpContext context, object sender, EventArgs e);
            void Application_EndRequest(UbiHttpApplication app, HttpRequest request, HttpContext context, object sender, EventArgs e);
            void Session_Start(UbiHttpApplication app, HttpSessionState session, HttpRequest request, HttpContext context, object sender, EventArgs e);
            void Session_End(UbiHttpApplication app, HttpSessionState session, HttpRequest request, HttpContext context, object sender, EventArgs e);
        }

        private static readonly List<SbfHttpApplicationFilter> _filters = new List<SbfHttpApplicationFilter>();

        /// <summary>
        /// Adds a filter; it receives the events of every application instance from then on.
        /// </summary>
        public static void RegisterHttpApplicationFilter(SbfHttpApplicationFilter filter)
        {
            lock (_filters)
            {
                _filters.Add(filter);
            }
        }

        private static SbfHttpApplicationFilter[] _registeredFilters()
        {
            lock (_filters)
            {
                return _filters.ToArray();
            }
        }

        // ASP.NET binds these methods to the application and session events by their names.

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            foreach (var filter in _registeredFilters())
                filter.Application_BeginRequest(this, Request, Context, sender, e);
        }

        protected void Application_AcquireRequestState(object sender, EventArgs e)
        {
            foreach (var filter in _registeredFilters())
                filter.Application_AcquireRequestState(this, Request, Context, sender, e);
        }

        protected void Application_PreSendRequestHeaders(object sender, EventArgs e)
        {
            foreach (var filter in _registeredFilters())
                filter.Application_PreSendRequestHeaders(this, Request, Context, sender, e);
        }

        protected void Application_EndRequest(object sender, EventArgs e)
        {
            foreach (var filter in _registeredFilters())
                filter.Application_EndRequest(this, Request, Context, sender, e);
        }

        protected void Session_Start(object sender, EventArgs e)
        {
            foreach (var filter in _registeredFilters())
                filter.Session_Start(this, Session, Request, Context, sender, e);
        }

        /// <summary>
        /// Tells the filters, then ends the kernel session kept in the ending ASP.NET session.
        /// </summary>
        protected void Session_End(object sender, EventArgs e)
        {
            foreach (var filter in _registeredFilters())
                filter.Session_End(this, Session, null, null, sender, e);
            var httpSession = UbiHttpSession.From(Session);
            if (httpSession != null)
                httpSession.End();
        }
    }
}
