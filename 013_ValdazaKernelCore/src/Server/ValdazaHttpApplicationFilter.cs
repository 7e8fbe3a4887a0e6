/*
 * Rewrites incoming request paths into the application's standard URL form before they are
 * handled. Application_BeginRequest skips real files and some handler paths, then sets the thread
 * locale. It splits the app-relative path into site, program and typed parameters, asks the
 * server's event handler or the site's redirector for a target URL, and rewrites the request to
 * it. TryDecodeUtf8 repairs mis-decoded characters in the path before it is split.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Http;
using Valdaza.Kernel.Core.Render;

namespace Valdaza.Kernel.Core.Server
{
    internal class ValdazaHttpApplicationFilter : UbiHttpApplication.SbfHttpApplicationFilter
    {
        public void Application_PreSendRequestHeaders(UbiHttpApplication app, HttpRequest request, HttpContext context, object sender, EventArgs e)
        {
        }

        public void Application_AcquireRequestState(UbiHttpApplication app, HttpRequest request, HttpContext context, object sender, EventArgs e)
        {
        }

        public void Session_Start(UbiHttpApplication app, HttpSessionState session, HttpRequest request, HttpContext context, object sender, EventArgs e)
        {
        }

        public void Session_End(UbiHttpApplication app, HttpSessionState session, HttpRequest request, HttpContext context, object sender, EventArgs e)
        {
        }

        public void Application_EndRequest(UbiHttpApplication app, HttpRequest request, HttpContext context, object sender, EventArgs e)
        {
        }

        public void Application_BeginRequest(UbiHttpApplication app, HttpRequest request, HttpContext context, object sender, EventArgs e)
        {
            // Declared outside the try so the exception log can report whichever site was parsed
            // before the failure.
            string site = "";
            try
            {
                // if the request is on a file, ignore it
                bool fileExists = false;
                try
                {
                    fileExists = File.Exists(request.PhysicalPath);
                }
                catch (Exception)
                {
                    // A path that File.Exists cannot check is treated as not a file, so rewriting
                    // still goes ahead.
                    fileExists = false;
                }
                if (fileExists)
                {
                    return;
                }
                if (request.PhysicalPath.IndexOf(".axd", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return;
                }
                if (request.PhysicalPath.IndexOf("debugsgx", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return;
                }

                string prg = "";
                string parameter = "";
                string singleParam = "";
                string chemin = request.AppRelativeCurrentExecutionFilePath;
                // The search starts at index 2, after the leading "~/": for
                // "~/shop/client_list/12" pos is 6, the slash that ends the site segment.
                int pos = chemin.IndexOf("/", 2);

                string thisKey = null;

                chemin = TryDecodeUtf8(chemin);

                // something like: /valdaza-uc/intf/utilisateur.e17042/xjnfzs1sgf2wem53bwzo1o55

                // settings user language and locale if any
                string lg = null;
                string locale = request.Headers["Accept-Language"];
                HttpCookie navCookie = request.Cookies["navigation2"];
                if (navCookie != null)
                {
                    // A locale saved in the navigation2 cookie is passed to
                    // ValdazaSession.InitLanguage together with the Accept-Language header.
                    lg = navCookie.Values["locale"];
                }
                // locale or browser....
                UbiCurrentThread.SetLocale(ValdazaSession.InitLanguage(lg, locale), true);

                // eventual re-routing
                if (ValdazaServer.Server.EventHandler != null)
                {
                    string redirector = ValdazaServer.Server.EventHandler.GetStandardUrlFor(chemin);
                    if (redirector != null)
                    {
                        context.RewritePath(redirector, false);
                    }
                }

                // Extensions are stripped so program names match with or without .aspx or .asp.
                // The .aspx replace must come first, because removing .asp first would turn
                // "list.aspx" into "listx".
                chemin = chemin.Replace(".aspx", "");
                chemin = chemin.Replace(".asp", "");

                // take site name first
                if (pos >= 0)
                {
                    // The site keeps its "~/" lead, e.g. "~/shop", and the rest becomes
                    // "client_list/12/abc_s/k1_t".
                    site = chemin.Substring(0, pos);
                    chemin = chemin.Substring(pos + 1);
                }
                pos = chemin.IndexOf("/");
                if (pos >= 0)
                {
                    prg = chemin.Substring(0, pos);
                    chemin = chemin.Substring(pos + 1);
                }
                else
                {
                    prg = chemin;
                    chemin = "";
                }

                var allParams = new UbiArrayList();

                pos = 0;
                // Each slash-separated segment is classified by its suffix: "_s" marks a quoted
                // string, "_t" the row key, and anything else a literal value. For
                // "12/abc_s/k1_t", allParams becomes 12 and 'abc', and thisKey becomes the
                // URL-encoded "k1".
                while (pos < chemin.Length)
                {
                    int last = chemin.IndexOf("/", pos);
                    if (last < 0)
                    {
                        last = chemin.Length;
                    }
                    singleParam = chemin.Substring(pos, last - pos);
                    if (singleParam.EndsWith("_s"))
                    {                                                                   // an string parameters
                        singleParam = singleParam.Substring(0, singleParam.Length - 2); // remove "_s" footprint
                        // The suffix is removed before "~7e" is turned into "_", so a decoded
                        // underscore is never taken for the marker.
                        singleParam = singleParam.Replace("~7e", "_");

                        allParams.Add("'" + singleParam.Trim() + "'");
                    }
                    else if (singleParam.EndsWith("_t"))
                    {                                                                   // a special $rowkey$
                        singleParam = singleParam.Replace("~7e", "_");
                        // Each "_t" segment overwrites thisKey, so only the last one counts.
                        thisKey = UbiString.UrlEncode(singleParam.Substring(0, singleParam.Length - 2).Trim());
                    }
                    else
                    {
                        parameter += singleParam.Trim();
                        singleParam = singleParam.Replace("~7e", "_");
                        // Plain values also turn "~2e" into a dot, which string values do not.
                        singleParam = singleParam.Replace("~2e", ".");

                        allParams.Add(singleParam.Trim());
                    }
                    pos = last + 1;
                }

                // The program name is kept in its URL form for the site's redirector lookup, which
                // needs it before the conversion below.
                string redirectedPrg = prg;

                // Order matters: underscores become dots first, then tildes become underscores, so
                // "a~b_c" gives "a_b.c".
                prg = prg.Replace('_', '.').Replace('~', '_');

                // eventual re-routing
                if (ValdazaServer.Server.EventHandler != null)
                {
                    // A non-null result from the event handler is used as is. Null falls through
                    // to the site's own redirector.
                    string redirector = ValdazaServer.Server.EventHandler.GetStandardUrlFor(site, prg, allParams, thisKey, request.QueryString.ToString());

                    if (redirector == null)
                    {
                        // is there a default prg substitution for a given action ?
                        string siteFunctionalName = site;
                        {
                            int siteBoundPos = siteFunctionalName.IndexOf("/");
                            if (siteBoundPos > 0)
                            {
                                // Drops the "~/" lead, so "~/shop" is looked up as "shop".
                                siteFunctionalName = siteFunctionalName.Substring(siteBoundPos + 1);
                            }
                        }
                        ValdazaSite siteObj = ValdazaServer.Server.GetSite(siteFunctionalName);
                        if (siteObj != null)
                        {
                            var redirectorObj = siteObj.GetRedirector(redirectedPrg);
                            if (redirectorObj != null)
                            {
                                // The redirector's standard action replaces the program and is
                                // converted from '_' to '.' like the URL name. ExtendParam may
                                // then change the parameters and row key before the URL is built.
                                prg = redirectorObj.GetStandardAction(allParams);
                                prg = prg.Replace("_", ".");
                                redirectorObj.ExtendParam(siteObj, allParams, ref thisKey);
                            }

                            redirector = RenderingContext.MakeStandardUrl(site, prg, allParams, thisKey, request.QueryString.ToString());
                        }
                        else
                        {
                            // Without a matching site, only the site and the query string go into
                            // the standard URL.
                            redirector = RenderingContext.MakeStandardUrl(site, null, null, null, request.QueryString.ToString());
                        }
                    }

                    context.RewritePath(redirector, false);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, with the raw URL and the parsed site, and the request
                // continues with whatever path it has.
                UbiLog.Exception(new UbiException(ex, "Exception in Application_BeginRequest for :" + request.RawUrl + " Site:" + site));
            }
        }

        public static string TryDecodeUtf8(string st)
        {
            // If any of these characters appears, the string is treated as UTF-8 bytes read one
            // byte per character. Each char is cut to its low byte and the bytes are decoded as
            // UTF-8, so "Ã©" (0xC3 0xA9) becomes "é".
            char[] into_utf8 = { '¾', '¿', 'À', 'Á', 'Â', 'Ã' };
            if (st.IndexOfAny(into_utf8) >= 0)
            {
                // decode the unicode...
                var bstr = st.ToCharArray();
                var b = new byte[st.Length];
                for (int i = 0; i < st.Length; i++)
                {
                    b[i] = (byte)bstr[i];
                }
                st = Encoding.UTF8.GetString(b);
            }

            char char210 = 'Ò';
            // A second pass collapses each pair that starts with char 210 into a single byte,
            // copies other chars as their low byte, and decodes the buffer with code page 850.
            if (st.IndexOf(char210) >= 0)
            {
                var bd = new byte[st.Length];
                int n = 0;
                for (int i = 0; i < st.Length; i++)
                {
                    if (st[i] == 210)
                    { // this is a 850 special...
                        i++;
                        if (i >= st.Length)
                        {
                            // A trailing char 210 with nothing after it is dropped.
                            break;
                        }
                        if (st[i] == 161)
                        {
                            bd[n] = 160;
                        }
                        else if (st[i] == 173)
                        {
                            bd[n] = 161;
                        }
                        else if (st[i] == 179)
                        {
                            bd[n] = 162;
                        }
                    }
                    else
                    {
                        bd[n] = (byte)st[i];
                    }
                    n++;
                }
                st = Encoding.GetEncoding(850).GetString(bd, 0, n);
            }

            return st;
        }
    }
}
