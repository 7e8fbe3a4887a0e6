/*
 * Exposes archive operations to remote clients. Each public operation opens a RemoteCall scope
 * with RemoteOperationEnum.Set. It then either resolves remote keys into server objects (archives,
 * summary items, application launches, logins) and calls them, or calls the archive manager
 * reached through MainManagerObject. Object results go back as remote keys made by GetRemoteKey,
 * while bool, void and object[] results are returned as they are. On failure, most operations
 * store the exception on the call before throwing whatever RemotingException(context, exc)
 * returns. Initialize registers this type once per process on the default port and service name,
 * and MainManager comes from the constructor or, in SetContext, from ArchivesCacheContainer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using Bratania.Services.Archives.Model.Main;
using Bratania.Services.Archives.Model.Archive;
using Bratania.Services.Archives.Protocol;

using Bratania.Shell.Adaptor;
using Bratania.Shell.Bizlog.Main;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Remoting;

namespace Bratania.Services.Archives.Bizlog.Main
{
	/// <summary>
	/// Agent Arch serveur distant
	/// </summary>
	public sealed class ArchivesRemoteAgent : SbfRemoteAgent, IArchivesRemoteService
	{
		/// <summary>
		/// Sub-agent registered with this agent during construction and built over the cached
		/// BrataniaMainManager; it is set once and not reassigned here.
		/// </summary>
		private readonly BrataniaRemoteAgent _importedBrataniaRemoteAgent;
		/// <summary>
		/// Set only by the constructor that takes a manager; SetContext reads it to decide whether
		/// the cached main manager replaces MainManager.
		/// </summary>
		private bool _mainManagerSetByConstructor = false;
        /// <summary>
        /// Static, so it is shared by every instance; it lets Initialize register the type only on
        /// its first effective call in the process.
        /// </summary>
        private static bool _initialized = false;

		public ArchivesRemoteAgent()
		{
            // Every instance, including one built with an explicit manager, registers a sub-agent
            // built from ArchivesCacheContainer.MainManager.BrataniaMainManager. The cache container
            // must therefore already hold its main manager before any agent is constructed.
            this.RegisterSubRemoteAgent(_importedBrataniaRemoteAgent = new BrataniaRemoteAgent(ArchivesCacheContainer.MainManager.BrataniaMainManager));
		}

		public ArchivesRemoteAgent(ArchivesMainManagerObject mainManager)
            : this()
		{
			// This is assigned after the chained constructor has registered the sub-agent. The
			// sub-agent keeps the cached BrataniaMainManager, not one taken from this argument.
			this.MainManager = mainManager;
			_mainManagerSetByConstructor = true;
		}

        /// <summary>
        /// Initialise le serveur distant.
        /// </summary>
        public static void Initialize()
        {
            // In design mode this returns before _initialized is touched, so a later call outside
            // design mode still registers the type.
            if (UbiCore.IsDesignMode)
                return;

            if (_initialized)
                return;

            // The flag is set before Register runs, so if Register throws, later calls still
            // return early and do not try to register again.
            _initialized = true;

            // Registration uses the port and service name held by
            // ArchivesRemoteServiceRegistration, the same values a client would need to reach this
            // service.
            SbfRemoteAgent.Register(typeof(ArchivesRemoteAgent), ArchivesRemoteServiceRegistration.DefaultPort,
                ArchivesRemoteServiceRegistration.ServiceName);
        }

		protected override void SetContext(UbiRemotingContext context)
		{
			// The base context is applied first, and only then is MainManager possibly replaced,
			// so the replacement is not undone by the base call.
			base.SetContext(context);
			// This runs after base.SetContext and swaps in the cached main manager, unless a
			// manager was given to the constructor, which then stays in use.
			if (!_mainManagerSetByConstructor)
				MainManager = ArchivesCacheContainer.MainManager;
		}

		#region Portail

		/// <summary>
		/// Portal download through the archive manager's Portail object; unlike the other
		/// operations, the caught exception is not stored on the call before it is rethrown.
		/// </summary>
		public void ArchivePortailDownloadStandardTableOfContentFromProtal(UbiRemotingContext context)
		{
			// The RemoteCall is not named because nothing reads it later; the using block still
			// disposes it when the rethrow leaves the scope.
			using (new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					MainManagerObject.ArchiveManager.Portail.DownloadStandardTableOfContentFromProtal();
				}
				catch (Exception exc)
				{
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion

		#region ArchivesMainManagerObject

		/// <summary>
		/// Object ArchivesMainManagerObject.
		/// </summary>
		public ArchivesMainManagerObject MainManagerObject
		{
			// Cast of the inherited MainManager: null stays null, and the operations below then
			// fail inside their try blocks, while a manager of another type makes this cast throw
			// InvalidCastException.
			get { return (ArchivesMainManagerObject)MainManager; }
		}
		#endregion
	
		#region ArchiveTransferer

		/// <summary>
		/// Invoke Transferer on Archive.
		/// </summary>
		/// <param name="context">Remoting context.</param>
		/// <param name="archiveInstanceKey">An Archive Instance Key.</param>
		/// <param name="strName">Parameter of type string.</param>
		public bool ArchiveTransferer(UbiRemotingContext context, UbiRemoteKey archiveInstanceKey, string strName)
		{
			// The call is named here so the catch block can set call.Exception; the using block
			// disposes it after that, even while the wrapped exception is being thrown.
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					// ResolveRemoteKey maps the client's key back to a server object; if it is not
					// an IArchive, the cast throws, and that error returns to the client through
					// RemotingException like any other.
					IArchive archive = (IArchive)ResolveRemoteKey(archiveInstanceKey);
					// A bool result crosses back unchanged; only object results are turned into
					// remote keys.
					return archive.Transferer(strName);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion
		#region ArchiveChangeStateArchive

		/// <summary>
		/// Invoke ChangeStateArchive on Archive.
		/// </summary>
		/// <param name="context">Remoting context.</param>
		/// <param name="archiveInstanceKey">An Archive Instance Key.</param>
		/// <param name="state">Parameter of type ArchiveState.</param>
		/// <param name="label">Parameter of type string.</param>
		/// <param name="dest">Parameter of type string.</param>
		/// <param name="gravure">Parameter of type bool.</param>
		public void ArchiveChangeStateArchive(UbiRemotingContext context, UbiRemoteKey archiveInstanceKey, ArchiveState state, string label, string dest, bool gravure)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					IArchive archive = (IArchive)ResolveRemoteKey(archiveInstanceKey);

					// No value is returned; the client learns of failure only through the rethrown
					// exception.
					archive.ChangeStateArchive(state, label, dest, gravure);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion
		#region ArchiveDuplicate

		/// <summary>
		/// Invoke Duplicate on Archive.
		/// </summary>
		/// <param name="context">Remoting context.</param>
		/// <param name="archiveInstanceKey">An Archive Instance Key.</param>
		public UbiRemoteKey ArchiveDuplicate(UbiRemotingContext context, UbiRemoteKey archiveInstanceKey)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					IArchive archive = (IArchive)ResolveRemoteKey(archiveInstanceKey);
					// The duplicate is not sent back as an object: GetRemoteKey gives the client a
					// key that later operations turn back into the archive through
					// ResolveRemoteKey.
					return GetRemoteKey(archive.Duplicate());
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion
		#region ArchiveUpdateArchiveFolderTag

		/// <summary>
		/// Invoke UpdateArchiveFolderTag on Archive.
		/// </summary>
		/// <param name="context">Remoting context.</param>
		/// <param name="archiveInstanceKey">An Archive Instance Key.</param>
		/// <param name="tag">Parameter of type string.</param>
		public UbiRemoteKey ArchiveUpdateArchiveFolderTag(UbiRemotingContext context, UbiRemoteKey archiveInstanceKey, string tag)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					IArchive archive = (IArchive)ResolveRemoteKey(archiveInstanceKey);
					// As with Duplicate, the object returned by UpdateArchiveFolderTag goes back
					// as a remote key, so the client can pass it to later operations.
					return GetRemoteKey(archive.UpdateArchiveFolderTag(tag));
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion

		#region ArchiveSummaryItemModifyXmlFileWithStyleSheetFile

		/// <summary>
		/// Invoke ModifyXmlFileWithStyleSheetFile on ArchiveSummaryItem.
		/// </summary>
		/// <param name="context">Remoting context.</param>
		/// <param name="archiveSummaryItemInstanceKey">An ArchiveSummaryItem Instance Key.</param>
		public void ArchiveSummaryItemModifyXmlFileWithStyleSheetFile(UbiRemotingContext context, UbiRemoteKey archiveSummaryItemInstanceKey, string xmlFile, string xmlStyleSheetFile, string xmlStyleSheetPath)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					// A key that resolves to any type other than IArchiveSummaryItem fails at this
					// cast, inside the try, so the client gets the wrapped exception.
					IArchiveSummaryItem archiveSummaryItem = (IArchiveSummaryItem)ResolveRemoteKey(archiveSummaryItemInstanceKey);
					// The three strings are passed to the summary item as they arrive, with no
					// check or change here.
					archiveSummaryItem.ModifyXmlFileWithStyleSheetFile(xmlFile, xmlStyleSheetFile, xmlStyleSheetPath);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion
		#region ArchiveSummaryItemBuildItemArchiveInXmlDoc

		/// <summary>
		/// Invoke BuildItemArchiveInXmlDoc on ArchiveSummaryItem.
		/// </summary>
		/// <param name="context">Remoting context.</param>
		/// <param name="archiveSummaryItemInstanceKey">An ArchiveSummaryItem Instance Key.</param>
		public void ArchiveSummaryItemBuildItemArchiveInXmlDoc(UbiRemotingContext context, UbiRemoteKey archiveSummaryItemInstanceKey, XmlDocument document, XmlElement eltHead, bool filesContents)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					IArchiveSummaryItem archiveSummaryItem = (IArchiveSummaryItem)ResolveRemoteKey(archiveSummaryItemInstanceKey);
					// The XmlDocument, XmlElement and filesContents flag are forwarded unchanged
					// to the resolved summary item.
					archiveSummaryItem.BuildItemArchiveInXmlDoc(document, eltHead, filesContents);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion
		#region ArchiveSummaryItemChangeState

		/// <summary>
		/// Invoke ChangeState on ArchiveSummaryItem.
		/// </summary>
		/// <param name="context">Remoting context.</param>
		/// <param name="archiveSummaryItemInstanceKey">An ArchiveSummaryItem Instance Key.</param>
		/// <param name="state">Parameter of type ArchiveItem.</param>
		public void ArchiveSummaryItemChangeState(UbiRemotingContext context, UbiRemoteKey archiveSummaryItemInstanceKey,
		                                          ArchiveItem state)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					IArchiveSummaryItem archiveSummaryItem =
						(IArchiveSummaryItem)ResolveRemoteKey(archiveSummaryItemInstanceKey);

					// The ArchiveItem value arrives from the client and is handed to the item
					// without conversion or check.
					archiveSummaryItem.ChangeState(state);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion
		#region ArchiveSummaryItemDuplicateItem

		/// <summary>
		/// Invoke DuplicateItem on ArchiveSummaryItem.
		/// </summary>
		/// <param name="context">Remoting context.</param>
		/// <param name="archiveSummaryItemInstanceKey">An ArchiveSummaryItem Instance Key.</param>
		public UbiRemoteKey ArchiveSummaryItemDuplicateItem(UbiRemotingContext context, UbiRemoteKey archiveSummaryItemInstanceKey, String identifiant)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					IArchiveSummaryItem archiveSummaryItem = (IArchiveSummaryItem)ResolveRemoteKey(archiveSummaryItemInstanceKey);
					// The identifiant string goes to DuplicateItem unchanged, and the new item is
					// returned as a remote key.
					return GetRemoteKey(archiveSummaryItem.DuplicateItem(identifiant));
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion

		#region ApplicationLaunchUpdateApplicationLaunchVisibleState

		/// <summary>
		/// Invoke UpdateApplicationLaunchVisibleState on ApplicationLaunch.
		/// </summary>
		/// <param name="context">Remoting context.</param>
		/// <param name="applicationLaunchInstanceKey">An ApplicationLaunch Instance Key.</param>
		/// <param name="state">Parameter of type bool.</param>
		public void ApplicationLaunchUpdateApplicationLaunchVisibleState(UbiRemotingContext context, UbiRemoteKey applicationLaunchInstanceKey, bool state)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					IApplicationLaunch applicationLaunch = (IApplicationLaunch)ResolveRemoteKey(applicationLaunchInstanceKey);
					// The bool visibility state is forwarded unchanged to the application launch
					// found through its key.
					applicationLaunch.UpdateApplicationLaunchVisibleState(state);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion
		#region ArchiveManagerCreateArchive
		/// <summary>
		/// First overload: the manager builds the archive from an id and two info objects, and the
		/// new archive goes back to the client as a remote key.
		/// </summary>
		public UbiRemoteKey ArchiveManagerCreateArchive(UbiRemotingContext context,
			string Id, ArchivesInfo archivesInfo, BrataniaApplicationInfo applicationInfo)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					IArchive arrTmp = MainManagerObject.ArchiveManager.CreateArchive(
						Id, archivesInfo, applicationInfo);
					return GetRemoteKey(arrTmp);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion
		#region ArchiveManagerCreateArchive

		/// <summary>
		/// Second overload: the archive is built from separate strings and a TypePeriode instead of
		/// info objects, and is again returned as a key.
		/// </summary>
		public UbiRemoteKey ArchiveManagerCreateArchive(UbiRemotingContext context,
			string societe, string strApplicationName, string version, string commentaire, string cheminOrigine,
			TypePeriode typePeriode, string strDep, string strArr)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					IArchive archive = MainManagerObject.ArchiveManager.CreateArchive(societe, strApplicationName,
						version, commentaire, cheminOrigine, typePeriode, strDep, strArr);
					return GetRemoteKey(archive);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion

		#region ArchiveManagerDownloadStandardModelTOC

		/// <summary>
		/// messageException is forwarded as is, and the manager's bool result is returned
		/// unchanged; no login is resolved in this overload.
		/// </summary>
		public bool ArchiveManagerDownloadStandardModelTOC(UbiRemotingContext context, bool messageException)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					return MainManagerObject.ArchiveManager.DownloadStandardModelTOC(messageException);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		/// <summary>
		/// Login overload: the extra key is resolved before the manager runs, so a key of the wrong
		/// type fails before any download is attempted.
		/// </summary>
		public bool ArchiveManagerDownloadStandardModelTOC(UbiRemotingContext context,
			bool messageException, UbiRemoteKey loginParamKey)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					// The login arrives as a remote key and must resolve to an BrataniaLogin. The
					// overload without it calls the manager with no login.
					Bratania.Shell.Model.Shared.BrataniaLogin loginParam =
						(Bratania.Shell.Model.Shared.BrataniaLogin) ResolveRemoteKey(loginParamKey);
					return MainManagerObject.ArchiveManager.DownloadStandardModelTOC(messageException, loginParam);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion

		#region ArchiveManagerDownloadApplicationNames

		/// <summary>
		/// Same shape as the model TOC download: the flag is forwarded and the manager's bool is
		/// returned unchanged.
		/// </summary>
		public bool ArchiveManagerDownloadApplicationNames(UbiRemotingContext context, bool messageException)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					return MainManagerObject.ArchiveManager.DownloadApplicationNames(messageException);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		public bool ArchiveManagerDownloadApplicationNames(UbiRemotingContext context,
			bool messageException, UbiRemoteKey loginKey)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					// As in the model TOC overload, the key must resolve to an BrataniaLogin before the
					// manager is called.
					Bratania.Shell.Model.Shared.BrataniaLogin login = (Bratania.Shell.Model.Shared.BrataniaLogin) ResolveRemoteKey(loginKey);
					return MainManagerObject.ArchiveManager.DownloadApplicationNames(messageException, login);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion

		#region ArchiveManagerCreateEMailResultat

		/// <summary>
		/// The e-mail result object created by the manager is returned as a remote key rather than
		/// as the object itself.
		/// </summary>
		public UbiRemoteKey ArchiveManagerCreateEMailResultat(UbiRemotingContext context,
			string email, string applicationCode, string libelle,
			TypeEmail notificationType)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					return
						GetRemoteKey(MainManagerObject.ArchiveManager.CreateEMailResultat(email, applicationCode, libelle,
							notificationType));
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion

		#region ArchiveManagerDeleteListArchive

		/// <summary>
		/// Invoke DeleteListArchive on MainManagerObject.
		/// </summary>
		public void ArchiveManagerDeleteListArchive(UbiRemotingContext context, IList<IArchive> list)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					MainManagerObject.ArchiveManager.DeleteListArchive(list);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion
		#region ArchiveManagerGetArchiveAuthorizationFromService

		/// <summary>
		/// The archive is found from its key, then passed with the file name to the archive
		/// manager, whose bool result is returned directly.
		/// </summary>
		public bool ArchiveManagerGetArchiveAuthorizationFromService(UbiRemotingContext context, UbiRemoteKey archiveKey, string nomFichierScellement)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					IArchive archive = (IArchive)ResolveRemoteKey(archiveKey);
					return MainManagerObject.ArchiveManager.GetArchiveAuthorizationFromService(
						archive, nomFichierScellement);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion
		#region ArchiveManagerDeleteArchive

		/// <summary>
		/// Invoke DeleteArchive on MainManagerObject.
		/// </summary>
		public void ArchiveManagerDeleteArchive(UbiRemotingContext context, UbiRemoteKey arrKey)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					// The key is resolved to an IArchive before the manager is called, so a key of
					// the wrong type fails at this cast and the manager is not called.
					IArchive archive = (IArchive)ResolveRemoteKey(arrKey);
					MainManagerObject.ArchiveManager.DeleteArchive(archive);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion
		#region ArchiveManagerUpdateArchiveIsArchive

		/// <summary>
		/// Invoke UpdateArchiveIsArchive on MainManagerObject.
		/// </summary>
		public void ArchiveManagerUpdateArchiveIsArchive(UbiRemotingContext context, ArrayList ar, bool value)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					// The ArrayList and the bool are forwarded as received; this agent does not
					// resolve or check the list's contents.
					MainManagerObject.ArchiveManager.UpdateArchiveIsArchive(ar, value);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion

		#region ArchiveManagerFileToArchiveBase

		/// <summary>
		/// The manager's object[] result is returned unchanged, with no conversion of its elements
		/// to remote keys, and the AskPasswordPortal argument is passed straight through.
		/// </summary>
		public object[] ArchiveManagerFileToArchiveBase(UbiRemotingContext context,
			ArrayList ar, string fileName, bool filesContents, string folder,
			Bratania.Shell.Model.Shared.AskPasswordPortal ask)
		{
			using (RemoteCall call = new RemoteCall(this, context, RemoteOperationEnum.Set))
			{
				try
				{
					return MainManagerObject.ArchiveManager.FileToArchiveBase(ar, fileName, filesContents, folder, ask);
				}
				catch (Exception exc)
				{
					call.Exception = exc;
					throw RemotingException(context, exc);
				}
			}
		}

		#endregion
	}
}
