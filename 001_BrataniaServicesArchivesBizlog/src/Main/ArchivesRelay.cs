/*
 * Forwards archive operations from the client side to a remote archives service. The constructor
 * builds the relay on ArchivesWorld, registers a Bratania sub-relay and creates the main manager.
 * It hands the Bratania part of that manager to the sub-relay when the sub-relay has none. Every
 * operation method then follows one pattern: get the call context, allocate a service, call the
 * matching remote method in a try block, and free the service in finally. Object arguments travel
 * as remote keys, and object results come back wrapped by GetProxy and cast to the matching
 * interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Bratania.Services.Archives.Model.Archive;
using Bratania.Services.Archives.Model.Main;
using Bratania.Services.Archives.Protocol;
using Bratania.Shell.Adaptor;
using Bratania.Shell.Bizlog.Main;
using Bratania.Shell.Model.Shared;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Remoting;
using Valdera.Proxy.Main;

namespace Bratania.Services.Archives.Bizlog.Main
{
    public class ArchivesRelay : SbfRelay
    {
        /// <summary>
        /// Sub-relay created through RegisterSubRelay in the constructor; it is readonly, so the
        /// only later change made here is to its UbiMainManager.
        /// </summary>
        readonly BrataniaRelay _importedBrataniaRelay;

        /// <summary>
        /// Order matters here: the sub-relay is registered before the main manager exists, and the
        /// manager is created before it can be shared, since the check below reads both.
        /// </summary>
        public ArchivesRelay() : base(ArchivesWorld.Instance, "Bratania.Services.Archives")
        {
            _importedBrataniaRelay = RegisterSubRelay(() => new BrataniaRelay());

            // NewInstance gets this relay as owner and null as its second argument; the explicit
            // cast throws InvalidCastException if the model yields another type.
            UbiMainManager = (UbiMainManager)ArchivesWorld.Instance.MainManagerModel.NewInstance(this, null);

            if (_importedBrataniaRelay.UbiMainManager == null)
            {
                // Shares this relay's Bratania main manager with the imported relay only when that
                // relay has none, so an existing manager is kept. It reads UbiMainManager, so it
                // must stay after the assignment above.
                _importedBrataniaRelay.UbiMainManager = UbiMainManager.GetMainManager<BrataniaMainManagerObject>();
            }
        }

        /// <summary>
        /// Fills in the default port and service name from ArchivesRemoteServiceRegistration, so
        /// callers only supply the host and the three-argument overload does the rest.
        /// </summary>
        public override void SetConnectionInfo(string host)
        {
            SetConnectionInfo(host, ArchivesRemoteServiceRegistration.DefaultPort,
                ArchivesRemoteServiceRegistration.ServiceName);
        }

        /// <summary>
        /// Typed view of UbiMainManager; the cast throws InvalidCastException when the manager does
        /// not implement IArchivesMainManager, and yields null while it is unset.
        /// </summary>
        public IArchivesMainManager MainManager => (IArchivesMainManager)UbiMainManager;


        /// <summary>
        /// Declares IArchivesRemoteService as the remote contract; AllocService below casts to the
        /// same type, so the two must change together.
        /// </summary>
        public override Type RemoteInterface => typeof(IArchivesRemoteService);

        /// <summary>
        /// Unlike the other wrappers this one is protected internal, takes no arguments beyond the
        /// context and returns nothing.
        /// </summary>
        protected internal void ArchivePortailDownloadStandardTableOfContentFromProtal()
        {
            var context = GetContext();
            // Allocation stays outside the try block: if it throws, there is no service to free
            // and FreeService is never reached.
            var service = AllocService();

            try
            {
                service.ArchivePortailDownloadStandardTableOfContentFromProtal(context);
            }
            finally
            {
                // FreeService takes a UbiRemoteService, so the allocated object must be both that
                // type and IArchivesRemoteService; it runs even when the remote call throws, and
                // the exception still propagates.
                FreeService((UbiRemoteService)service);
            }
        }

        /// <summary>
        /// Narrows the base allocation to IArchivesRemoteService; an object of another type makes
        /// the cast throw before any caller enters its try block.
        /// </summary>
        public IArchivesRemoteService AllocService()
        {
            return (IArchivesRemoteService)base.AllocService();
        }

        public bool ArchiveTransferer(IArchive archiveInstance, string strName)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // The archive travels as its RemoteKey, read after a cast to UbiBaseObject; a null
                // archive or one of another type throws inside the try, so the service is still
                // freed.
                return service.ArchiveTransferer(context, ((UbiBaseObject)archiveInstance).RemoteKey, strName);
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public void ArchiveChangeStateArchive(IArchive archiveInstance, ArchiveState state, string label, string dest,
            bool gravure)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                service.ArchiveChangeStateArchive(context, ((UbiBaseObject)archiveInstance).RemoteKey, state, label, dest, gravure);
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public IArchive ArchiveDuplicate(IArchive archiveInstance)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // The service returns a remote result; GetProxy turns it into a local object, and
                // the cast to IArchive throws if that object is of another type.
                return (IArchive)GetProxy(service.ArchiveDuplicate(context, ((UbiBaseObject)archiveInstance).RemoteKey));
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public IArchive ArchiveUpdateArchiveFolderTag(IArchive archiveInstance, string tag)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // Same proxy conversion as ArchiveDuplicate; the tag is sent as given, with no
                // check on this side for null or empty.
                return (IArchive)GetProxy(service.ArchiveUpdateArchiveFolderTag(context,
                    ((UbiBaseObject)archiveInstance).RemoteKey, tag));
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public void ArchiveSummaryItemModifyXmlFileWithStyleSheetFile(IArchiveSummaryItem archiveSummaryItemInstance,
            string xmlFile, string xmlStyleSheetFile, string xmlStyleSheetPath)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // Only the file names and path are sent, and nothing comes back, so the outcome
                // rests entirely with the remote service.
                service.ArchiveSummaryItemModifyXmlFileWithStyleSheetFile(context, ((UbiBaseObject)archiveSummaryItemInstance).RemoteKey,
                    xmlFile, xmlStyleSheetFile, xmlStyleSheetPath);
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }


        public void ArchiveSummaryItemBuildItemArchiveInXmlDoc(IArchiveSummaryItem archiveSummaryItemInstance,
            XmlDocument document,
            XmlElement eltHead, bool filesContents)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // The XmlDocument and head element are passed to the service along with the item's
                // key; filesContents is forwarded unchanged and nothing is returned here.
                service.ArchiveSummaryItemBuildItemArchiveInXmlDoc(context, ((UbiBaseObject)archiveSummaryItemInstance).RemoteKey, document, eltHead,
                    filesContents);
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public void ArchiveSummaryItemChangeState(IArchiveSummaryItem archiveSummaryItemInstance, ArchiveItem state)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // The ArchiveItem value is forwarded as given; no validation happens on this side.
                service.ArchiveSummaryItemChangeState(context, ((UbiBaseObject)archiveSummaryItemInstance).RemoteKey, state);
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public IArchiveSummaryItem ArchiveSummaryItemDuplicateItem(IArchiveSummaryItem archiveSummaryItemInstance,
            string identifiant)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // The copy is requested under identifiant and comes back through GetProxy as an
                // IArchiveSummaryItem.
                return (IArchiveSummaryItem)GetProxy(service.ArchiveSummaryItemDuplicateItem(context,
                    ((UbiBaseObject)archiveSummaryItemInstance).RemoteKey, identifiant));
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public void ApplicationLaunchUpdateApplicationLaunchVisibleState(IApplicationLaunch applicationLaunchInstance, bool state)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                service.ApplicationLaunchUpdateApplicationLaunchVisibleState(context, ((UbiBaseObject)applicationLaunchInstance).RemoteKey, state);
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        /// <summary>
        /// This overload takes an Id and two info objects, while the one below sends its request as
        /// loose values; both return the created archive as a proxy.
        /// </summary>
        public IArchive ArchiveManagerCreateArchive(String Id, ArchivesInfo archivesInfo, BrataniaApplicationInfo applicationInfo)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                return (IArchive)GetProxy(service.ArchiveManagerCreateArchive(context, Id, archivesInfo, applicationInfo));
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public IArchive ArchiveManagerCreateArchive(string societe, string strApplicationName, string version,
            string commentaire, string cheminOrigine, TypePeriode typePeriode, string strDep, string strArr)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // The eight values go to the remote overload in this exact order, so the parameter
                // order here must match the service's.
                return (IArchive)GetProxy(service.ArchiveManagerCreateArchive(context, societe, strApplicationName, version,
                    commentaire,
                    cheminOrigine, typePeriode, strDep, strArr));
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        /// <summary>
        /// Sends no login key, whereas the overload below adds one; messageException is forwarded
        /// unchanged and the service's bool is returned as is.
        /// </summary>
        public bool ArchiveManagerDownloadStandardModelTOC(bool messageException)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                return service.ArchiveManagerDownloadStandardModelTOC(context, messageException);
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public bool ArchiveManagerDownloadStandardModelTOC(bool messageException, BrataniaLogin loginParam)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // The login is sent as a remote key obtained from GetRemoteKey rather than as the
                // object itself.
                return service.ArchiveManagerDownloadStandardModelTOC(context, messageException, GetRemoteKey(loginParam));
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        /// <summary>
        /// Same pair of overloads as the table-of-contents download: one without a login, one that
        /// turns the login into a remote key.
        /// </summary>
        public bool ArchiveManagerDownloadApplicationNames(bool messageException)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                return service.ArchiveManagerDownloadApplicationNames(context, messageException);
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public bool ArchiveManagerDownloadApplicationNames(bool messageException, BrataniaLogin login)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                return service.ArchiveManagerDownloadApplicationNames(context, messageException, GetRemoteKey(login));
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public IEMailResultat ArchiveManagerCreateEMailResultat(string email, string applicationCode, string libelle,
            TypeEmail notificationType)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // The four inputs are sent as given, and the result is proxied and cast to
                // IEMailResultat.
                return (IEMailResultat)GetProxy(service.ArchiveManagerCreateEMailResultat(context, email, applicationCode, libelle,
                    notificationType));
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public void ArchiveManagerDeleteListArchive(IList<IArchive> list)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // The list object itself is passed, not remote keys; the single-archive delete
                // below converts through GetRemoteKey instead.
                service.ArchiveManagerDeleteListArchive(context, list);
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public bool ArchiveManagerGetArchiveAuthorizationFromService(IArchive archive,
            string nomFichierScellement)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // Here the archive is cast to UbiTransactable and its key is taken through
                // GetRemoteKey, not through the RemoteKey property used by the Archive* wrappers;
                // a non-UbiTransactable archive makes the cast throw inside the try.
                return service.ArchiveManagerGetArchiveAuthorizationFromService(context,
                    GetRemoteKey((UbiTransactable)archive),
                    nomFichierScellement);
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public void ArchiveManagerDeleteArchive(IArchive arr)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                service.ArchiveManagerDeleteArchive(context, GetRemoteKey((UbiTransactable)arr));
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public void ArchiveManagerUpdateArchiveIsArchive(ArrayList ar, bool value)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // The ArrayList and flag are forwarded without conversion, so its elements go over
                // in whatever form the caller put them.
                service.ArchiveManagerUpdateArchiveIsArchive(context, ar, value);
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }

        public object[] ArchiveManagerFileToArchiveBase(ArrayList ar, string fileName, bool filesContents, string folder,
            AskPasswordPortal ask)
        {
            var context = GetContext();
            var service = AllocService();

            try
            {
                // The raw object array from the service is returned without GetProxy, so callers
                // must interpret each element themselves.
                return service.ArchiveManagerFileToArchiveBase(context, ar, fileName, filesContents, folder, ask);
            }
            finally
            {
                FreeService((UbiRemoteService)service);
            }
        }
    }
}
