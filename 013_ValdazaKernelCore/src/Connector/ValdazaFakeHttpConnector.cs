/*
 * Stands in for the web connector when the engine runs from a console. Request arguments live in
 * an in-memory table, output goes to a local file, and HTTP features such as cookies, redirects
 * and headers are no-ops or fixed answers. Go drives the loop: it hands this object to the server,
 * then reads a menu choice that edits the action and debug arguments before the next run. Write,
 * OutputStream and Close share the writer fields, which _initStream fills on demand, and Exec
 * opens the written file afterwards.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.FileManager;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Http;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tools.Config;

namespace Valdaza.Kernel.Core.Connector
{
	/// <summary>
	/// This implementation of ValdazaConnector is the dirty version.
	/// We emulate the http connector with an emulator http server.
	/// </summary>
	public class ValdazaFakeHttpConnector : ValdazaConnector, ValdazaLoaderMonitor, IEngineExtender
	{
		/// <summary>
		/// Maps an argument name to a string array; StringArg reads back only its first element.
		/// </summary>
		readonly UbiHashtable _args;
		private bool _debugMode;

		private readonly String _siteName = "";
		private readonly String _virtualName = "";
		/// <summary>
		/// Matches SessionKey; both are fixed to "s1", so every run shares one session.
		/// </summary>
		public String SessionId => "s1";

		private System.IO.StreamWriter _mainWriter;
		private System.IO.StreamWriter _subWriter;
		private System.IO.StreamWriter _writer;
		private String _action = "";
		private bool _supportCssFile = true;
		public override String ContentType { get; set; } = "";

		public ValdazaFakeHttpConnector(String virtualName, String siteName)
		{
			_args = new UbiHashtable();
			_siteName = siteName;
			_virtualName = virtualName;

			_supportCssFile = true;

			// Sets a static flag on the file manager, so creating one instance affects the whole
			// process.
			FileManager.FileManager.IsDebugMode = true;
		}

		public override string StringArg(string name, string defaultValue)
		{
			Object val = null;
			lock (_args.SyncRoot)
			{
				val = _args[name];
			}
			if (val == null) return defaultValue;
			// A stored value must be a string array; an entry such as { "true" } yields "true".
			return ((String[])val)[0];
		}

		public override string SessionKey
		{
			get
			{
				return "s1";
			}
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
				return "";
			}
		}

		public UbiHashtable Args => _args;

		public override string RequestUrl
		{
			get
			{
				// With an action "x" and debug on, the result ends with
				// "default.asp?__valdaza_action=x&__valdaza_debugMode=true&".
				string stReq = "http://" + ValdazaEnvironment.WebServerUri + "/" + _virtualName + "/" + _siteName + "/default.asp?";
				if (_action != null)
					stReq += "__valdaza_action=" + _action + "&";
				if (_debugMode) stReq += "__valdaza_debugMode=true&";
				return stReq;
			}
		}


		/// <summary>
		/// Picks the writer for the current mode. The output file name is fixed on the first call,
		/// so both modes target the same path, and whichever writer opens first is reused by the
		/// other mode instead of opening the file a second time.
		/// </summary>
		private void _initStream()
		{
			InitOutputFileName();
			if (SubRenderMode)
			{
				if (_subWriter == null)
				{
					_subWriter = _mainWriter ?? new StreamWriter(LocalOutputPath, false);
				}
				_writer = _subWriter;
			}
			else
			{
				if (_mainWriter == null)
				{
					_mainWriter = _subWriter ?? new StreamWriter(LocalOutputPath, false);
				}
				_writer = _mainWriter;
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
			// Buffered text is flushed first so it comes before the raw bytes in the file.
			_writer.Flush();
			_writer.BaseStream.Write(data, 0, data.Length);
		}

		public override void Close()
		{
			if (_writer != null)
				_writer.Close();
			// The sub writer is reset only when it is the writer being closed.
			if (_subWriter == _writer)
				_subWriter = null;
			// The main writer is dropped on every close, so the next normal-mode write reuses a
			// live sub writer or reopens the output file, overwriting it.
			_writer = null;
			_mainWriter = null;
		}

		public override void Flush()
		{
			if (_writer != null)
				_writer.Flush();
		}


		public void Go(String masterKey)
		{
			// The first pass processes the request at once. Choices 1 to 4 only change arguments
			// and clear autoRun, and choice 0 sets it so the request runs at the top of the next
			// pass. The loop has no exit.
			bool autoRun = true;
			while (true)
			{
				Console.WriteLine(@"Process Request : ");

				if (autoRun) ValdazaServer.Server.ProcessValdazaRequest(this, _siteName, masterKey);
				autoRun = false;

				Console.WriteLine("Menu : ");

				Console.WriteLine("1) Toggle debug\t\t: " + _debugMode);
				Console.WriteLine("2) Change Action\t: " + _action);
				Console.WriteLine("3) goPage");
				Console.WriteLine("4) goSection");
				Console.WriteLine("0) Process request");
				Console.WriteLine("");
				Console.WriteLine("");
				Console.WriteLine(@"Waiting user input: ");
				String s = Console.ReadLine();
				if (s.ToLower().Equals("1"))
				{
					autoRun = false;
					_debugMode = !_debugMode;
					// Debug is passed as an argument entry as well as in RequestUrl.
					if (_debugMode) _args["__valdaza_debugMode"] = new String[] { "true" };
					else _args.Remove("__valdaza_debugMode");
				}
				else if (s.ToLower().Equals("2"))
				{
					Console.WriteLine("enter the action:");
					String action = Console.ReadLine();
					autoRun = false;
					_setAction(action);
				}
				else if (s.ToLower().Equals("3"))
				{
					Console.WriteLine("enter the page:");
					String st = Console.ReadLine();
					autoRun = false;
					// The page name is wrapped in a script call such as session.GoPage('home') and
					// stored as the action.
					_setAction("session.GoPage('" + st + "')");
				}
				else if (s.ToLower().Equals("4"))
				{
					Console.WriteLine("enter the section:");
					String st = Console.ReadLine();
					autoRun = false;
					_setAction("navigation.GoSection('" + st + "')");
				}
				else if (s.ToLower().Equals("0"))
				{
					autoRun = true;
				}
			}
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

		private void _setAction(string action)
		{
			_action = action;
			lock (_args.SyncRoot)
			{
				// An empty or null action removes the argument rather than storing an empty value.
				if (!string.IsNullOrEmpty(_action))
					_args["__valdaza_action"] = new string[] { _action };
				else _args.Remove("__valdaza_action");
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
				return null;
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
				return null;
			}
			set
			{
				;
			}
		}

		public override HttpCookie GetCookie(string name, bool isWritable)
		{
			return null;
		}

		public override String StringArg(string name)
		{
			Object val = null;
			lock (_args.SyncRoot)
			{
				val = _args[name];
			}
			if (val == null) return null;
			return ((String[])val)[0];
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
				// Returns the stream under the current writer; text written through Write may
				// still sit in that writer's buffer.
				return _writer.BaseStream;
			}
		}

		public override bool HasStreamSupport => false;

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
				// Asks the OS to open the output file with its default handler; any failure is
				// only logged.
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
