/*
 * Runs the rendering engine from a console without a web server. The connector supplies query and
 * form values from in-memory collections, answers session, cookie and security queries with fixed
 * values or no-ops, and sends rendered output to a local file. Go loops forever: it calls the
 * server with this connector, then reads a menu choice that toggles debug mode or sets the action
 * variable, and it only processes again when 0 is entered. Output writers are opened on first
 * write and dropped by Close, and the loader-monitor callbacks print each event to the console.
 */
namespace Valdaza.Kernel.Core.Debuger
{
	using System;
	using System.Text;
	using System.IO;
	using System.Web;
	using System.Diagnostics;
	using System.Collections.Specialized;
	using System.Windows.Forms;

	using Valdera.Kernel.Core;
	using Valdera.Kernel.Http;
	using Valdera.Kernel.DateTime;

	using Valdaza.Kernel.Tools.Config;
	using Valdaza.Kernel.Core.CoreInterface;
	using Valdaza.Kernel.Core.FileManager;
	using Valdaza.Kernel.Core.Connector;
	using Valdaza.Kernel.Core.Server;

	public class ValdazaDebugConnector : ValdazaConnector, ValdazaLoaderMonitor, IEngineExtender {

		/// <summary>
		/// Nested factory whose GetExtender returns null for every context and parameter.
		/// </summary>
		public abstract class Factory {
			public IEngineExtender GetExtender(string contextName, object param) {
				return null;
			}
		}

		override public string ContentType {
			get;
			set;
		} = "";

		// ------------------------------
		private NameValueCollection		_getVars;
		private NameValueCollection _postVars;
		
		/// <summary>
		/// Current action; _setAction keeps it in step with the __valdaza_action query value.
		/// </summary>
		private string			_action			 =  "";
		private readonly string			_siteName  = "";
		private readonly string	_virtualName = "";
		
		
		
		private bool _supportCssFile = true;

		/// <summary>
		/// Toggled by menu option 1 together with the __valdaza_debugMode query value, and read by
		/// RequestUrl.
		/// </summary>
		private bool	_debugMode;

		// Output stream
		private StreamWriter _mainWriter;		
		/// <summary>
		/// _mainWriter and _subWriter can refer to the same writer; _writer is whichever one
		/// _initStream chose last.
		/// </summary>
		private StreamWriter _subWriter;		
		private StreamWriter _writer;		

		//---------------------------------
		public ValdazaDebugConnector(string virtualName, string siteName) : base() {
			_getVars = new NameValueCollection();
			_postVars = new NameValueCollection();
			_siteName = siteName;
			_virtualName = virtualName;
			_supportCssFile = true;
			// Constructing a connector sets this static flag, which affects FileManager for the
			// whole process.
			FileManager.IsDebugMode = true;
		}
 

		// overload Connector methods
		//---------------------------------
		override public string StringArg(string name) {
			return StringArg(name, null);
		}

		/// <summary>
		/// Query values win over form values of the same name; each collection is locked while it
		/// is read, and defaultValue is returned when neither has the name.
		/// </summary>
		override public string StringArg(string name, string defaultValue) {
			object v = null;

			lock (_getVars) {
				v = _getVars[name];
				if (v != null) {
					return((string) v);
				}
			}

			lock (_postVars) {
				v = _postVars[name];
				if (v != null) {
					return((string) v);
				}
			}
			return(defaultValue);
		}

		public string SessionId {
			// Constant session identifier; there is only one debug session.
			get { return "s1"; }
		}

		public override string SessionKey {
			get { return "s1"; }
		}

		override public UbiHttpSession.Context GetContext(string key) {
			return null;
		}

		override public string SiteName {
			get { return _siteName; }
			set {}
		}

		override public string DefaultPath {
			// Built from ValdazaEnvironment on each read.
			get { return "http://" + ValdazaEnvironment.WebServerUri + ":" + ValdazaEnvironment.WebServerPort + "/index.pdf";}
		}

		override public string RequestUrl {
			get {
				string url = "http://" + ValdazaEnvironment.WebServerUri + "/" + _virtualName + "/" + _siteName + "/default.asp?";

				// _action starts as an empty string, so an empty __valdaza_action parameter is
				// added even before any action is set.
				if (_action != null) {
					url+="__valdaza_action=" + _action +"&";
				}

				if (_debugMode) {
					url += "__valdaza_debugMode=true&";
				}

				return(url);
			}
		}

		//-------------------------------------------------------------------------
		private void _initStream() {
			// Runs on every write, so the output file name is recomputed; a writer that already
			// exists keeps writing to the file it was opened on until Close clears it.
			this.InitOutputFileName();
			string fn = LocalOutputPath;

			// Main and sub rendering write to the same file, so they share one writer and a sub
			// render does not truncate the main page file.
			if (SubRenderMode) {
				if (_subWriter == null) {
					_subWriter = _mainWriter ?? new StreamWriter(fn, false);
				}
				_writer = _subWriter;
			}
			else {
				if (_mainWriter == null) {
					_mainWriter = _subWriter ?? new StreamWriter(fn, false);
				}
				_writer = _mainWriter;
			}
		}

		//---------------------------------
		override public void Write(string s) {
			_initStream();
			_writer.Write(s);
		}

		override public void Write(byte[] data) {
			_initStream();
			// Flushing first pushes any buffered text to the stream, so the raw bytes land after
			// the text written earlier.
			_writer.Flush();
			_writer.BaseStream.Write(data, 0, data.Length);
		}

		//---------------------------------
		override public void Close() {
			if (_writer != null) {
				_writer.Close();
			}
			// The sub writer is cleared only if it was the one just closed, while the main writer
			// reference is always cleared.
			if (_subWriter == _writer)
				_subWriter = null;
			_writer = null;
			_mainWriter = null;
		}

		//---------------------------------
		override public void Flush() {
			if (_writer != null) {
				_writer.Flush();
			}
		}

		/// <summary>
		/// Never returns: processes the request once on entry, then after each menu choice
		/// processes again only if the choice was 0. Options 1 to 4 change the debug mode or the
		/// action and then wait for the next choice.
		/// </summary>
		public void Go(string masterKey) {
			string user_input;
			bool do_process = true;

            while (true) {
		        System.Console.WriteLine("Process Request : ");

				if (do_process) {
					ValdazaServer.Server.ProcessValdazaRequest(this, this._siteName, masterKey);
				}
				do_process = false;

				System.Console.WriteLine("Menu : ");
				System.Console.WriteLine("1) Toggle debug\t\t: " + _debugMode.ToString());
				System.Console.WriteLine("2) Change Action\t: " + _action);
				System.Console.WriteLine("3) goPage");
				System.Console.WriteLine("4) goSection");
				System.Console.WriteLine("0) Process request");
				System.Console.WriteLine("");
				System.Console.WriteLine("");

				System.Console.WriteLine("Waiting user input: ");
				user_input = System.Console.ReadLine();

				if (user_input.ToLower().Equals("1")) {
					do_process = false;
					_debugMode = !_debugMode;
					if (_debugMode) {
						_getVars["__valdaza_debugMode"] = "true";
					}
					else {
						_getVars.Remove("__valdaza_debugMode");
					}
				} else if (user_input.ToLower().Equals("2")) {
					System.Console.WriteLine("enter the action:");
					string toAction = System.Console.ReadLine();
					do_process = false;
					_setAction(toAction);
				}
				else if (user_input.ToLower().Equals("3")) {
					System.Console.WriteLine("enter the page:");
					string toPage = System.Console.ReadLine();
					do_process = false;
					// Page and section choices are turned into action expressions, with the
					// entered name quoted inside the call.
					_setAction("session.GoPage('" + toPage + "')");
				}
				else if (user_input.ToLower().Equals("4")) {
					System.Console.WriteLine("enter the section:");
					string toSection = System.Console.ReadLine();
					do_process = false;
					_setAction("navigation.GoSection('" + toSection + "')");
				}
				else if (user_input.ToLower().Equals("0")) {
					do_process = true;
				}
			}
		}

		/// <summary>
		/// The loader-monitor callbacks only print the event and its name to the console.
		/// </summary>
		public void RegisterDirectory(string directoryName) {
            System.Console.WriteLine("Register directory : " + directoryName);
		}

		public void LoadResource(string resourceName) {
            System.Console.WriteLine("LoadResource  : " + resourceName);
		}

		public void DelayLoadResource(string resourceName) {
            System.Console.WriteLine("DelayLoadResource  : " + resourceName);
		}

		public void CompileResource(string resourceName) {
            System.Console.WriteLine("CompileResource  : " + resourceName);
		}

		//---------------------------------
		private void _setAction(string action) {
			this._action = action;
			lock(_getVars) {
				// A null or empty action removes the variable instead of storing an empty value,
				// so StringArg then finds no action.
				if (!String.IsNullOrEmpty(this._action)) {
					this._getVars["__valdaza_action"] = this._action;
				}
				else {
					this._getVars.Remove("__valdaza_action");
				}
			}
		}

		//---------------------------------
		override public void Download(string fileName, System.Text.Encoding encoding) {
		}

		override public NameValueCollection QueryStringValues {
			get { return _getVars; }
			// Replacing the collection also changes the object that StringArg and _setAction lock
			// on.
			set { _getVars = value; }
		}

		override public NameValueCollection FormValues {
			get { return _postVars; }
			set { _postVars = value; }
		}

		override public HttpCookie GetCookie(string name, bool isWritable) {
			return null;
		}

		override public void AbandonSession() {
		}

		override public void Redirect(string st) {
		}

		override public string ReadCookie(string cookieName, string name, string defVal) {
			return(defVal);
		}

		override public void WriteCookie(string cookieName, string key, string value) {
		}

		override public bool IsRedirected {
			get { return false; }
		}

		override public UbiTimestamp Expires {
			set { }
		}

		override public void SetResponseHeader(string headerName, string headerValue) {
		}

		override public void Download(string fileName) {
		}

		override public bool HasJSSupport {
			get { return(true); }
			// Assignments are ignored; JavaScript support is always reported as present.
			set { /* default is true, we cannot modify it */ }
		}

		override public bool HasCssFileSupport {
			get { return _supportCssFile; }
			set { _supportCssFile = value; }
		}

		//---------------------------------
		// use generic filter
		override public FileEntry FilterFileEntry(FileEntry fe) {
			return(fe);
		}

		//---------------------------------
		override public Stream OutputStream {
			get {
				// Opens or reuses the writer first. Text written through Write(string) may still
				// sit in the writer's buffer, so call Flush before writing to this stream to keep
				// the output in order.
				this._initStream();
				return(this._writer.BaseStream);
			}
		}

		//---------------------------------
		override public bool HasStreamSupport {
			get {
				return(true);
			}
		}

		override public void RegisterRenderingResult(Object result) {
		}


		//---------------------------------
		public void Exec() {
			try {
				// Opens the output file with whatever program the system associates with it; any
				// failure is only logged.
				Process.Start(LocalOutputPath);
			}
			catch (Exception e) {
				UbiLog.Exception(e);
			}
		}
		
		override public string AcceptLanguage {
			get {
				// Fixed language for every request.
				return("fr_FR");
			}
		}

		override public void ToggleSecureMode() { }
		override public bool NeedSecuritySwitch { get { return false; } }
		override public bool IsOutputEditable {
			get { return false; }
			set {}
		}

		public override void BeginRendering() {
		}

		public override void EndRendering() {
		}
		
		override public bool IsSecure() {
			return false;
		}

        public override object GetSessionVar(string key)
        {
            // Every session variable reads as an empty string.
            return "";
        }
    }
}
