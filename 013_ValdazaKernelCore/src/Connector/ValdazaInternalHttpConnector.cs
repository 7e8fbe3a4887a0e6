/*
 * Serves requests to the engine from inside the process. The caller fills the query and form
 * collections, sets an action and a session key, and reads the rendered output back from a file or
 * a memory buffer. StringArg searches query values before form values, and SetAction keeps the
 * action both in the query values and in RequestUrl. Output starts on the first Write or
 * OutputStream access, with UseMemoryStream deciding the target at that moment. Cookies,
 * redirects, headers and secure mode are no-ops or fixed answers.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Tools.Config;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Http;


namespace Valdaza.Kernel.Core.Connector
{
	/// <summary>
	/// This implementation of ValdazaConnector is the dirty version.
	/// We emulate the http connector with an emulator http server.
	/// </summary>
	public class ValdazaInternalHttpConnector : ValdazaConnector, ValdazaLoaderMonitor, IEngineExtender
	{
		private NameValueCollection _getVars;
		private NameValueCollection _postVars;
		private readonly bool _debugMode;


		private readonly String _siteName = "";
		private readonly String _virtualName = "";
		/// <summary>
		/// Starts as "s1" and is reported as SessionKey; SetSessionKey replaces it.
		/// </summary>
		public String SessionId { get; private set; } = "s1";

		private System.IO.StreamWriter _writer;
		private String _action = "";
		private bool _supportCssFile = true;
		public override String ContentType { get; set; } = "";

		public ValdazaInternalHttpConnector(String virtualName, String siteName)
		{
			_getVars = new NameValueCollection();
			_postVars = new NameValueCollection();

			_siteName = siteName;
			_virtualName = virtualName;

			_supportCssFile = true;
		}


		public bool UseMemoryStream { get; set; }

		public Stream Stream { get; private set; }

		public override string StringArg(string name)
		{
			return StringArg(name, null);
		}

		public override string StringArg(string name, string defaultValue)
		{
			Object val = null;
			// Query values win over form values with the same name; the default is returned only
			// when neither collection has the key.
			lock (_getVars)
			{
				val = _getVars[name];
				if (val != null) return (String)val;
			}
			lock (_postVars)
			{
				val = _postVars[name];
				if (val != null) return (String)val;
			}
			return defaultValue;
		}

		public override string SessionKey
		{
			get
			{
				return SessionId;
			}
		}

		public void SetSessionKey(String key)
		{
			SessionId = key;
		}

		public override UbiHttpSession.Context GetContext(string key)
		{
			return null;
		}

		public override string SiteName
		{
			get
			{
				return _siteName;
			}
			set
			{
				// Empty
			}
		}

		public override string DefaultPath
		{
			get
			{
				return "http://" + ValdazaEnvironment.WebServerUri + ":" + ValdazaEnvironment.WebServerPort + "/index.asp";
			}
		}

		public override string RequestUrl
		{
			get
			{
				string stReq = "http://" + ValdazaEnvironment.WebServerUri + "/" + _virtualName + "/" + _siteName + "/default.asp?";
				// An empty action still adds "__valdaza_action=&"; only a null action leaves the
				// parameter out.
				if (_action != null)
					stReq += "__valdaza_action=" + _action + "&";
				if (_debugMode) stReq += "__valdaza_debugMode=true&";
				return stReq;
			}
		}


		private void _initStream()
		{
			// The target is chosen once. Changing UseMemoryStream after the first write has no
			// effect until Close clears the file writer.
			if (_writer != null) return;
			if (UseMemoryStream)
			{
				// In memory mode Stream exposes the buffer the writer fills, so the caller can
				// read the result after Flush.
				Stream = new MemoryStream();
				_writer = new StreamWriter(Stream);
			}
			else
			{
				// A file name is generated only if OutputFileName is still null, and the file is
				// overwritten.
				InitOutputFileName();
				_writer = new StreamWriter(LocalOutputPath, false);
				Stream = _writer.BaseStream;
			}
		}

		public override void Write(string s)
		{
			_initStream();
			_writer.Write(s);
		}

		public override void Write(byte[] data)
		{
			_initStream();
			// Buffered text is flushed first so it lands before the raw bytes.
			_writer.Flush();
			_writer.BaseStream.Write(data, 0, data.Length);
		}

		public override void Close()
		{
			// In memory mode the writer stays open so Stream remains readable, and the next render
			// appends to the same buffer.
			if (UseMemoryStream) return;
			if (_writer != null) _writer.Close();
			_writer = null;
		}

		public override void Flush()
		{
			if (_writer != null)
				_writer.Flush();
		}

		public void RegisterDirectory(string directoryName)
		{
			Console.WriteLine(@"Register directory : " + directoryName);
		}

		public void LoadResource(string resourceName)
		{
			Console.WriteLine(@"LoadResource  : " + resourceName);
		}

		public void DelayLoadResource(string resourceName)
		{
			Console.WriteLine(@"DelayLoadResource  : " + resourceName);
		}

		public void CompileResource(string resourceName)
		{
			Console.WriteLine(@"CompileResource  : " + resourceName);
		}

		public void SetAction(string action)
		{
			_setAction(action);
		}

		private void _setAction(string action)
		{
			_action = action;
			lock (_getVars)
			{
				// A null or empty action removes the key, so StringArg falls back to form values
				// or the default.
				if (!string.IsNullOrEmpty(_action))
					_getVars["__valdaza_action"] = _action;
				else _getVars.Remove("__valdaza_action");
			}
		}

		public override void Download(string fileName, Encoding encoding)
		{
			;
		}

		public override NameValueCollection QueryStringValues
		{
			get
			{
				return _getVars;
			}
			set
			{
				// Replacing the collection also replaces the object that StringArg and _setAction
				// lock on.
				_getVars = value;
			}
		}

		public override NameValueCollection FormValues
		{
			get
			{
				return _postVars;
			}
			set
			{
				_postVars = value;
			}
		}

		public override HttpCookie GetCookie(string name, bool isWritable)
		{
			return null;
		}

		public override void AbandonSession()
		{
			;
		}

		public override void Redirect(string st)
		{
		}

		public override string ReadCookie(string cookieName, string name, String defVal)
		{
			return defVal;
		}

		public override void WriteCookie(String cookieName, String key, String value)
		{
			;
		}

		public override bool IsRedirected
		{
			get
			{
				return false;
			}
		}

		public override UbiTimestamp Expires
		{
			set
			{
				;
			}
		}

		public override void SetResponseHeader(string headerName, string headerValue)
		{
			;
		}

		public override void Download(string fileName)
		{
			;
		}

		public override bool HasJSSupport
		{
			get
			{
				return true;
			}
			set
			{
				// empty
			}
		}

		public override bool HasCssFileSupport
		{
			get
			{
				return _supportCssFile;
			}
			set
			{
				_supportCssFile = value;
			}
		}

		public override FileEntry FilterFileEntry(FileEntry fe)
		{
			return fe;
		}

		public override Stream OutputStream
		{
			get
			{
				_initStream();
				return _writer.BaseStream;
			}
		}

		public override bool HasStreamSupport => true;

		public override void RegisterRenderingResult(Object result)
		{
			//empty
		}

		public abstract class Factory
		{
			public IEngineExtender GetExtender(string contextName, object param)
			{
				return null;
			}
		}

		public void Exec()
		{
			try
			{
				// Opens the output file with the OS default handler; any failure is only logged.
				System.Diagnostics.Process.Start(LocalOutputPath);
			}
			catch (Exception e)
			{
				UbiLog.Exception(e);
			}
		}

		public override String AcceptLanguage
		{
			get
			{
				return "fr_FR";
			}
		}

		public override void ToggleSecureMode()
		{
			;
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

		public override void BeginRendering()
		{
			;
		}

		public override void EndRendering()
		{
			;
		}

		public override bool IsSecure()
		{
			return false;
		}

		public override object GetSessionVar(string key)
		{
			return "";
		}

		public override bool NeedSecuritySwitch
		{
			get
			{
				return false;
			}
		}

	}
}
