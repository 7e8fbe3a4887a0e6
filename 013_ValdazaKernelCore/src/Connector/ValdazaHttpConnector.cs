/*
 * Adapts the engine's connector contract to a live HTTP request held in a UbiHttpContext,
 * forwarding most calls to it. Arguments are looked up first in _requestCol, which
 * VerifyCollection fills from query or form keys that themselves hold name=value pairs, and then
 * in the context. Output normally goes to the context. In sub-render mode it goes to a local file
 * writer opened by _initStream, and an optional debug file copies normal output. Switching between
 * http and https is tracked by two flags: ToggleSecureMode and EndRendering set them, and Flush
 * emits a script that reloads the parent frame under the other protocol before clearing them.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;
using Valdaza.Kernel.Core.FileManager;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Http;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Tools.Config;

namespace Valdaza.Kernel.Core.Connector
{
	public class ValdazaHttpConnector : ValdazaConnector
	{
		private bool _needSecureMode;
		private bool _needSecuritySwitch;
		private String _siteName;

		public UbiHttpContext Context { get; private set; }

		public override String HtmlEncode(string st)
		{
			return HttpUtility.HtmlEncode(st);
		}

		public override String HtmlDecode(string st)
		{
			return HttpUtility.HtmlDecode(st);
		}

		public override String UrlEncode(string st)
		{
			Encoding loEncoder = Encoding.GetEncoding(28591); //iso-8859-1;
			return HttpUtility.UrlEncode(st, loEncoder);
		}

		public override String UrlDecode(string st)
		{
			Encoding loEncoder = Encoding.GetEncoding(28591); //iso-8859-1;
			return HttpUtility.UrlDecode(st, loEncoder);
		}

		/// <summary>
		/// Group 1 holds the four hex digits of a %uXXXX form and group 2 the two of a %XX form, so
		/// "%41" becomes "A" and "%u00E9" becomes "é"; text without a match is returned unchanged.
		/// </summary>
		public override String unescape(string st)
		{
			// JavaScript unescape (%XX and %uXXXX); Microsoft.JScript is not available under Mono
			return System.Text.RegularExpressions.Regex.Replace(st, "%u([0-9A-Fa-f]{4})|%([0-9A-Fa-f]{2})",
				m => ((char)Convert.ToInt32(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value, 16)).ToString());
		}

		public UbiHttpSession.Context SessionContext
		{
			get
			{
				// The session context is keyed by the site name, so setting SiteName changes which
				// context is returned.
				return Context.Session.GetContext(_siteName);
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ValdazaHttpConnector(UbiHttpContext context)
		{
			Context = context;

			_needSecureMode = false;
			_needSecuritySwitch = false;
			this._requestCol = new UbiHashtable();
			_siteName = Context.SiteName;
		}

		public String SitePath
		{
			set
			{
				RealSitePath = value;
				// A value of "shop" is stored as "/shop"; null, empty and already-rooted values
				// are kept as given.
				if (!string.IsNullOrEmpty(RealSitePath) && !RealSitePath.StartsWith("/")) RealSitePath = "/" + RealSitePath;
			}
			get
			{
				// When DomainRedirect is on, the path prefix is left out, so URLs built from it
				// carry no site folder.
				if (DomainRedirect) return "";
				else return RealSitePath;
			}
		}


		public string RealSitePath { get; private set; }


		/// <summary>
		/// Name defined by <<silverage.xml>>.
		/// </summary>
		public override String SiteName
		{
			get
			{
				return _siteName;
			}
			set
			{
				_siteName = value;
			}
		}


		/// <summary>
		/// If the session must be reset return the new session key.
		/// </summary>
		/// <returns>The new sessionKey.</returns>.
		public String SessionId
		{
			get
			{
				return Context.SessionId;
			}
		}

		public bool DomainRedirect { get; set; }


		public override string SessionKey
		{
			get
			{
				return Context.SessionKey;
			}
		}

		public override UbiHttpSession.Context GetContext(string key)
		{
			return Context.GetContext(key);
		}

		public override String StringArg(string arg, string defValue)
		{
			// Pairs parsed by VerifyCollection take precedence over the context's own arguments;
			// the default applies only through the context lookup.
			string st = (string)_requestCol[arg];
			if (st == null) st = Context.StringArg(arg, defValue);
			return st;
		}

		public override NameValueCollection QueryStringValues
		{
			get
			{
				return Context.QueryStringValues;
			}
			set
			{
				;
			}
		}

		public override NameValueCollection FormValues
		{
			get
			{
				return Context.FormValues;
			}
			set
			{
				;
			}
		}


		/// <summary>
		/// Used to write html result.
		///</summary>
		public override void Write(String st)
		{
			// In sub-render mode text goes to _subWriter, which only _initStream creates, and it
			// is not copied to the debug file.
			if (SubRenderMode)
				_subWriter.Write(st);
			else
			{
				Context.Write(st);
				if (_debugStream != null) _debugStream.Write(st);
			}
		}

		/// <summary>
		/// Used to write BINARY result.
		/// </summary>
		public override void Write(byte[] data)
		{
			_initStream();
			// Text still buffered in a writer is flushed first, so it lands before these bytes.
			if (SubRenderMode) _subWriter.Flush();
			_currentStream.Write(data, 0, data.Length);
			if (_debugStream != null) { _debugStream.Flush(); _debugStream.BaseStream.Write(data, 0, data.Length); }
		}

		public override void Close()
		{
			// Only the target of the current mode is closed, and the secure flags are cleared
			// along with it.
			if (SubRenderMode) _subWriter.Close();
			else Context.Close();
			_needSecureMode = false;
			_needSecuritySwitch = false;
			if (_debugStream != null) _debugStream.Close();
		}

		private bool _toggleSecure()
		{
			// Writes nothing unless a switch is pending, and clears the pending flag first so the
			// script is emitted once.
			if (!_needSecuritySwitch) return false;
			_needSecuritySwitch = false;
			string protocol = (_needSecureMode) ? "https://" : "http://";
			Context.Write("<script language='JavaScript'>");
			// SitePath already starts with "/".
			string redirectPath = Context.Request.Url.Host + SitePath;
			if (_needSecureMode)
			{
				Context.Write("if (parent.parent!=null)");
				Context.Write("   parent.parent.location = '" + protocol + redirectPath + "';");
				Context.Write("else");
				Context.Write("   parent.location = '" + protocol + redirectPath + "';");
			}
			else if (!string.IsNullOrEmpty(_returnPage))
			{
				Context.Write("if (parent.parent!=null)");
				Context.Write("	parent.parent.location = '" + protocol + _returnPage + "';");
				Context.Write("else");
				Context.Write("	parent.location = '" + protocol + _returnPage + "';");
			}
			else
			{
				Context.Write("if (parent.parent!=null)");
				Context.Write("	parent.parent.location = '" + protocol + redirectPath + "';");
				Context.Write("else");
				Context.Write("	parent.location = '" + protocol + redirectPath + "';");
			}
			Context.Write("</script>");
			Context.Flush();
			return true;
		}


		public override void Flush()
		{
			// Any pending protocol-switch script is written before the buffered output is flushed;
			// both flags are then reset even if no switch was pending.
			_toggleSecure();
			if (SubRenderMode) _currentStream.Flush();
			else Context.Flush();
			_needSecureMode = false;
			_needSecuritySwitch = false;
		}

		/// <summary>
		/// Returns or defines the device type used to render pages.
		/// </summary>
		public override String Device
		{
			get
			{
				return base.Device;
			}
			set
			{
				base.Device = value;
			}
		}

		public override String UserAgent
		{
			get
			{
				return Context.UserAgent;
			}
			set
			{
				;
			}
		}

		public override HttpCookie GetCookie(string name, bool isWritable)
		{
			return Context.GetCookie(name, isWritable);
		}

		public override String StringArg(string arg)
		{
			string st = (string)_requestCol[arg];
			if (st == null) st = Context.StringArg(arg);
			return st;
		}

		public override void AbandonSession()
		{
			Context.AbandonSession();
		}

		public override void Redirect(string st)
		{
			Context.Redirect(st);
		}

		public override string ReadCookie(string cookieName, string name, String defVal)
		{
			return Context.ReadCookie(cookieName, name, defVal);
		}

		public override void WriteCookie(String cookieName, String key, String value)
		{
			Context.WriteCookie(cookieName, key, value);
		}

		public override bool IsRedirected
		{
			get
			{
				return Context.IsRedirected;
			}
		}

		public override string RequestUrl
		{
			get
			{
				return Context.RequestUrl;
			}
		}

		public override UbiTimestamp Expires
		{
			set
			{
				Context.Expires = value;
			}
		}

		public override string ContentType
		{
			get
			{
				return "";
			}
			set
			{
				// Ignored in sub-render mode, so only the main render sets the response type; the
				// getter always returns an empty string.
				if (!SubRenderMode) Context.ContentType = value;
			}
		}

		public override void SetResponseHeader(string headerName, string headerValue)
		{
			Context.SetResponseHeader(headerName, headerValue);
		}

		public override string DefaultPath
		{
			get
			{
				string url = Context.DefaultPath;
				// With DomainRedirect on and RealSitePath "/shop", "/SHOP/index.asp" becomes
				// "/index.asp", because the prefix match ignores case.
				if (DomainRedirect)
				{
					if (url.StartsWith(RealSitePath, StringComparison.InvariantCultureIgnoreCase))
						url = url.Substring(RealSitePath.Length);
				}
				return url;
			}
		}

		public override void Download(string fileName)
		{
			Download(fileName, null);
		}

		public override void Download(string fileName, Encoding encoding)
		{
			Context.Download(fileName, encoding);
		}

		public override bool HasJSSupport
		{
			get
			{
				return true;
			}
			set
			{
				;
			}
		}

		public override FileEntry FilterFileEntry(FileEntry fe)
		{
			return fe;
		}

		public override bool HasCssFileSupport
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		private void _initStream()
		{
			InitOutputFileName();
			if (SubRenderMode)
			{
				// The sub writer is created once and overwrites the output file; later calls reuse
				// it.
				if (_subWriter == null) _subWriter = new StreamWriter(LocalOutputPath, false);
				_subStream = _subWriter.BaseStream;
				this._currentStream = _subStream;
			}
			else _currentStream = Context.OutputStream;
		}

		/// <summary>
		/// Starts from the environment setting; BeginRendering can also switch it on for a request.
		/// </summary>
		private bool _debugMode = ValdazaEnvironment.DebugHttpStream;

		private StreamWriter _debugStream;
		private Stream _subStream;
		private StreamWriter _subWriter;
		private Stream _currentStream;


		public override Stream OutputStream
		{
			get
			{
				_initStream();
				return _currentStream;
			}
		}

		/// <summary>
		/// False while debug capture is on, since bytes written to OutputStream would bypass the
		/// debug copy that Write makes.
		/// </summary>
		public override bool HasStreamSupport => !_debugMode;

		public override void RegisterRenderingResult(Object result)
		{
			//empty
		}

		public override String AcceptLanguage
		{
			get
			{
				return Context.AcceptLanguage;
			}
		}

		public override void ToggleSecureMode()
		{
			_needSecureMode = true;
			_calcSecureMode();
		}

		private void _calcSecureMode()
		{
			// With HTTPS disabled in config, a secure request is never kept. A switch is flagged
			// only when the connection's current security differs from the wanted one, for example
			// a plain page served over https.
			if (!SbfHttpConfigContainer.IsHttpsEnabled) _needSecureMode = false;
			if (Context.IsSecure == _needSecureMode) return;
			_needSecuritySwitch = true;
		}


		public override bool NeedSecuritySwitch
		{
			get
			{
				return _needSecuritySwitch;
			}
		}


		public string ReturnPage
		{
			set
			{
				_returnPage = value;
			}
		}

		public override bool IsOutputEditable
		{
			get
			{
				return false;
			}
			set
			{
				;
			}
		}

		private System.String _returnPage;

		public override void BeginRendering()
		{
			if (!_debugMode)
			{
				// A request carrying any debugMode argument turns capture on for the rest of this
				// connector's life.
				_debugMode = (Context.StringArg("debugMode", null) != null);
			}
			if (_debugMode)
				_debugStream = new StreamWriter(LocalSitePath + @"\debugValdaza.txt", false);
		}

		public override void EndRendering()
		{
			// Runs after rendering, so a page that did not ask for secure mode but arrived over
			// https is flagged for a switch back to http on the next Flush.
			_calcSecureMode();
		}


		public void VerifyCollection()
		{
			_verifyCollection(Context.QueryStringValues);
			_verifyCollection(Context.FormValues);
		}


		private void _verifyCollection(NameValueCollection col)
		{
			if (col == null) return;
			IEnumerator en = col.Keys.GetEnumerator();
			while (en.MoveNext())
			{
				String s = (string)en.Current;
				if (s == null) continue;
				// Only keys containing "=" are treated as packed pairs. A key "a=1&b=2" stores a
				// as "1" and b as "2", and tokens without "=" are skipped.
				int i = s.IndexOf("=");
				if (i < 0) continue;
				UbiTokenizer ast = new UbiTokenizer(s, "&");
				while (ast.MoveNext())
				{
					Object ot = ast.CurrentToken;
					String token = (String)ot;
					i = token.IndexOf("=");
					if (i >= 0)
					{
						String st1 = token.Substring(0, i);
						String st2 = token.Substring(i + 1);
						_requestCol[st1] = st2;
					}
				}
			}
		}

		/// <summary>
		/// Used to parse the query value passed with the request.
		/// </summary>
		private readonly UbiHashtable _requestCol;


		public HttpFileCollection FileCollection
		{
			get
			{
				return Context.Request.Files;
			}
		}

		public override bool IsSecure()
		{
			return Context.IsSecure;
		}

		public override object GetSessionVar(string key)
		{
			return Context.GetSessionVar(key);
		}
	}
}
