/*
 * Holds what the services share: it writes events to the log, finds and deletes logins, reads the
 * connection setting, and builds the web-service client together with its signed authentication
 * header. It also moves documents as gzip-compressed Base64 text. Each write runs in its own
 * UbiTransactionScope, committed as its last step. GetSageAuthenticationHeader finds its login
 * through GetLoginByServiceName and then GetAuthorizationPortalLogin. GetSageService asks the
 * portal object created in the constructor for the proxy to use.
 */
using System;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Bratania.Shell.Bizlog.Services;
using Bratania.Shell.Kernel;
using Bratania.Shell.Model.EvleRa;
using Bratania.Shell.Model.Shared;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;

namespace Bratania.Shell.Bizlog.Main
{
	/// <summary>
	/// What the services share through the shell: the event log, the logins of the portals, the
	/// connection configuration, the portal, and documents carried as text.
	/// </summary>
	[Serializable]
	public sealed class BrataniaSharedManagerObject : UbiManagerObject, IBrataniaSharedManager
	{
		private readonly BrataniaPortailSageObject _portailSage;

		private BrataniaSharedManagerObject(Factory factory, UbiMainManager mainManager)
			: base(factory, mainManager)
		{
			// The portal object gets this manager as its Manager and is registered as a process of
			// this manager.
			_portailSage = new BrataniaPortailSageObject(this);
			RegisterProcess(_portailSage);
		}

		private Factory Model
		{
			get { return (Factory)GetFactory(); }
		}

		public IBrataniaPortailSage PortailSage
		{
			get { return _portailSage; }
		}

		/// <summary>
		/// The event is saved at once, in its own transaction. Its description is the message for
		/// the user, followed on the next line by the detail when there is one.
		/// </summary>
		public void LogEvent(string codeEvent, string itemIdentification, string service, BrataniaEventLogSeverityEnum severity, string userMessage, string detail, UbiTimestamp stamp)
		{
			// When no stamp is given, the event is dated with the local time now.
			DateTime when = stamp == null ? DateTime.Now : stamp.DateTime;
			using (UbiTransactionScope scope = new UbiTransactionScope(MainManager))
			{
				BrataniaEventLog log = (BrataniaEventLog)CreateInstance(BrataniaWorld.Instance.EventLogModel);
				// Each call gets a fresh Guid, so two events with identical fields are still
				// separate records.
				log.SBMId = Guid.NewGuid().ToString();
				log.CodeEvent = codeEvent;
				log.ItemIdentification = itemIdentification;
				log.Service = service;
				log.Severity = severity;
				// For example, userMessage "Sent" with detail "id 7" gives "Sent", then a line
				// break, then "id 7". A null or empty detail leaves the message alone.
				log.Description = String.IsNullOrEmpty(detail) ? userMessage : userMessage + Environment.NewLine + detail;
				// The date and the time are stored in separate columns.
				// BrataniaEventLogObject.CreationDateTime joins them again.
				log.CreationDate = new UbiDate(when.Date);
				log.CreationTime = new UbiTime(when);
				scope.Commit();
			}
		}

		/// <summary>
		/// The portal's URL comes from the setting "Bratania.DeclarationSageUrl".
		/// </summary>
		public BrataniaConfigurationInfo LoadConnexionConfiguration()
		{
			// The URL is null when the setting is absent.
			return new BrataniaConfigurationInfo { DeclarationSageUrl = ConfigurationManager.AppSettings["Bratania.DeclarationSageUrl"] };
		}

		public BrataniaLogin GetAuthorizationPortalLogin()
		{
			// This returns null while no capabilities have been set.
			return ServiceCapabilities.Instance == null ? null : GetLoginByServiceName(ServiceCapabilities.Instance.AuthorizationPortalName);
		}

		public BrataniaLogin GetLoginByServiceName(string serviceName)
		{
			// Logins are filtered on the quoted service name. When several match, the first in the
			// collection is returned.
			UbiCollection logins = GetAllInstances(Model.ColLoginProperty, "ServiceName = " + UbiString.Quote(serviceName), null, null);
			return logins.Count == 0 ? null : (BrataniaLogin)logins[0];
		}

		public void DeleteLogin(BrataniaLogin login)
		{
			// A null login is ignored, and no transaction is opened.
			if (login == null)
			{
				return;
			}
			using (UbiTransactionScope scope = new UbiTransactionScope(MainManager))
			{
				login.Delete();
				scope.Commit();
			}
		}

		public EvleRaService GetSageService(string url)
		{
			EvleRaService service = new EvleRaService();
			// When the url is null or empty, the client keeps its own default Url.
			if (!String.IsNullOrEmpty(url))
			{
				service.Url = url;
			}
			// The proxy is looked up for the final Url. A null result leaves the client's proxy
			// unchanged.
			System.Net.IWebProxy proxy = _portailSage.GetWebProxy(service.Url);
			if (proxy != null)
			{
				service.Proxy = proxy;
			}
			return service;
		}

		/// <summary>
		/// Signs the operation with the login: the signature is the MD5 (Base64) of the login,
		/// the seed, the operation and the password.
		/// </summary>
		public Bratania.Shell.Model.EvleRa.AuthenticationHeader GetSageAuthenticationHeader(string operation, string loginServiceName)
		{
			// When the named service has no login, the authorization portal's login is used
			// instead. If neither exists, an exception is thrown.
			BrataniaLogin login = GetLoginByServiceName(loginServiceName) ?? GetAuthorizationPortalLogin();
			if (login == null)
			{
				throw new UbiException("No login for " + loginServiceName);
			}
			Bratania.Shell.Model.EvleRa.AuthenticationHeader header = new Bratania.Shell.Model.EvleRa.AuthenticationHeader();
			header.Method = Bratania.Shell.Model.EvleRa.AuthenticationMethod.SageMD5V1;
			header.Login = login.Login;
			header.OperationKey = operation;
			// A fresh seed is made for each call: 32 hex digits in the "N" format.
			header.Seed = Guid.NewGuid().ToString("N");
			header.Stamp = DateTime.UtcNow;
			using (MD5 md5 = MD5.Create())
			{
				// The signed text is Login, seed, operation and clear password joined with no
				// separators. It is encoded as UTF-8, hashed to 16 bytes, and those bytes give 24
				// Base64 characters.
				header.Signature = Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(header.Login + header.Seed + operation + login.DecryptPassword)));
			}
			return header;
		}

		/// <summary>
		/// The document compressed with gzip, as Base64 text.
		/// </summary>
		public string ZipBytesDocumentToString(byte[] document)
		{
			using (MemoryStream output = new MemoryStream())
			{
				// The gzip stream must be disposed before ToArray so that its last block and
				// trailer reach output. A null document throws at document.Length.
				using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
				{
					zip.Write(document, 0, document.Length);
				}
				return Convert.ToBase64String(output.ToArray());
			}
		}

		public byte[] UnZipDocumentToByte(string document)
		{
			// This reverses ZipBytesDocumentToString. Text that is not valid Base64 throws
			// FormatException, and decompressing data that is not gzip throws
			// InvalidDataException.
			using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(document)), CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream())
			{
				zip.CopyTo(output);
				return output.ToArray();
			}
		}

		[Serializable]
		public sealed class Factory : UbiManagerObject.Factory
		{
			public readonly UbiProperty ColEventLogProperty;
			public readonly UbiProperty ColLoginProperty;

			internal Factory(BrataniaWorld world)
				: base(world, typeof(BrataniaSharedManagerObject), "BrataniaSharedManager")
			{
				// These are the manager's collections of event logs and logins.
				// GetLoginByServiceName queries ColLoginProperty.
				ColEventLogProperty = new UbiProperty((UbiClass)this, "eventLogs", UbiCollection.DefaultDomain, "BrataniaEventLog.IdxSecondaryKey(*)");
				ColLoginProperty = new UbiProperty((UbiClass)this, "logins", UbiCollection.DefaultDomain, "BrataniaLogin.IdxSecondaryKey(*)");
			}

			public override UbiBaseObject NewInstance(UbiMainManager mainManager)
			{
				return new BrataniaSharedManagerObject(this, mainManager);
			}
		}
	}
}
