using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;
using Valdaza.Kernel.Core.FileManager;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Http;

namespace Valdaza.Kernel.Core.Connector
{
	/// <summary>
	/// This class is used to standardize communication between valdazaCore and the exterior.
	/// External programs should implement this interface.
	/// This also help massive test
	/// </summary>
	public abstract class ValdazaConnector
	{
		/// <summary>
		/// Selects the sub writer in connectors that keep a separate output for sub renders, and
		/// adds "Sub" to generated file names.
		/// </summary>
		private bool _subRenderMode;
		private string _device;

		public abstract string SiteName
		{
			get;
			set;
		}

		/// <summary>
		/// Returns the unique sessionKey to identify valdaza session
		/// </summary>
		public abstract string SessionKey
		{
			get;
		}

		public abstract UbiHttpSession.Context GetContext(string key);

		public abstract string StringArg(string arg, string defValue);
		public abstract NameValueCollection QueryStringValues { get; set; }
		public abstract NameValueCollection FormValues { get; set; }

		public abstract bool IsSecure();

		public abstract HttpCookie GetCookie(string name, bool isWritable);

		/// <summary>
		/// Used to write html result
		/// </summary>
		public abstract void Write(string st);

		/// <summary>
		/// Used to write binary result
		/// </summary>
		public abstract void Write(byte[] data);

		public abstract void Close();
		public abstract void Flush();

		public abstract string StringArg(string arg);
		public abstract void AbandonSession();
		public abstract void Redirect(string st);
		public abstract string ReadCookie(string cookieName, string name, String defVal);

		public abstract void WriteCookie(String cookieName, String key, String value);

		public abstract bool IsRedirected
		{
			get;
		}

		public abstract string RequestUrl
		{
			get;
		}

		public abstract UbiTimestamp Expires { set; }

		public abstract string ContentType
		{
			get;set;
		}

		public abstract void SetResponseHeader(string headerName, string headerValue);

		public abstract string DefaultPath
		{
			get;
		}

		///<summary>
		/// Used free the memory becaming cause the stream is sent to the browser.
		/// This mode dos not activate the big
		///</summary>
		public abstract void Download(string fileName);

		/// <summary>
		/// Used free the memory becaming cause the stream is sent to the browser.
		/// This mode dos not activate the 
		///</summary>
		public abstract void Download(string fileName, Encoding encoding);

		public abstract bool HasJSSupport { get; set; }
		public abstract bool HasCssFileSupport { get; set; }

		public abstract FileEntry FilterFileEntry(FileEntry fe);

		public ValdazaConnector()
		{
			OutputFileName = null;
			LocalSitePath = null;
			// Device starts as "html", which gives output files the html suffix.
			_device = "html";
			PredefineFileName = null;
		}

		public string PredefineFileName { get; set; }

		public string LocalSitePath { get; set; }

		public string OutputFileName { get; set; }

		public string LocalOutputPath
		{
			get
			{
				// Both parts are joined with a backslash, so the path is only built when
				// LocalSitePath and OutputFileName are set; a null LocalSitePath gives a path that
				// starts with a bare backslash.
				return LocalSitePath + @"\" + OutputFileName;
			}
		}

		/// <summary>
		/// Runs once per connector: after the first call the name is kept, so later Device or
		/// SubRenderMode changes do not rename the file.
		/// </summary>
		protected void InitOutputFileName()
		{
			if (OutputFileName != null) return;

			string suffix = "html";
			// Any device other than excel, pdf or swf falls back to an html suffix.
			if (_device.Equals("excel")) suffix = "xls";
			else if (_device.Equals("pdf")) suffix = "pdf";
			else if (_device.Equals("swf")) suffix = "swf";
			else suffix = "html";

			string sbType = null;
			if (_subRenderMode) sbType = "Sub";

			// A predefined name wins over the random one; for example PredefineFileName "report"
			// with device "pdf" gives "report.pdf".
			if (PredefineFileName != null) OutputFileName = PredefineFileName + "." + suffix;
			else OutputFileName = "out" + sbType + "_" + new Random().Next() + "." + suffix;
		}

		/// <summary>
		/// The encoding helpers throw until a subclass overrides them; only the live web connector
		/// does.
		/// </summary>
		public virtual string HtmlEncode(string st)
		{
			throw new UbiException("NIY");
		}

		public virtual string HtmlDecode(string st)
		{
			throw new UbiException("NIY");
		}

		public virtual string UrlEncode(string st)
		{
			throw new UbiException("NIY");
		}

		public virtual string UrlDecode(string st)
		{
			throw new UbiException("NIY");
		}

		public virtual string unescape(string st)
		{
			throw new UbiException("NIY");
		}

		public abstract Stream OutputStream { get; }

		public abstract bool HasStreamSupport { get; }

		public virtual bool SubRenderMode
		{
			get
			{
				return _subRenderMode;
			}
			set
			{
				this._subRenderMode = value;
			}
		}

		public virtual string Device
		{
			get
			{
				return _device;
			}
			set
			{
				this._device = value;
			}
		}

		/// <summary>
		/// UserAgent shares the same field as Device, so setting either one changes the other.
		/// </summary>
		public virtual string UserAgent
		{
			get
			{
				return _device;
			}
			set
			{
				this._device = value;
			}
		}

		public abstract void RegisterRenderingResult(Object result);

		public abstract String AcceptLanguage
		{
			get;
		}

		public abstract void ToggleSecureMode();

		public abstract bool NeedSecuritySwitch { get; }

		public abstract bool IsOutputEditable { get; set; }

		public abstract void BeginRendering();
		public abstract void EndRendering();

		public abstract Object GetSessionVar(String key);


	}
}
