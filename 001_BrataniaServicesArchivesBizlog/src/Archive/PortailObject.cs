/*
 * Carries the portal operations of the archive manager. It keeps the manager it was built with and
 * uses it to fetch the standard summaries from a remote service and save them. The download does
 * nothing for one operator code. For the others, it sets up the service proxy from the shared
 * connection configuration, stops when no portal login is available, and otherwise saves any
 * returned summaries inside a committed transaction. Any exception along the way is logged and not
 * rethrown, so callers never see an error from the download.
 */
using System;
using System.Diagnostics;
using System.Xml.Xsl;
using System.Xml.XPath;

using Bratania.Services.Archives.Bizlog.Main;
using Bratania.Services.Archives.Model.Archive;
using Bratania.Services.Archives.Model.Main;
using Bratania.Shell.Kernel;
using Bratania.Shell.Model;
using Bratania.Shell.Model.Shared;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Bratania.Services.Archives.Bizlog.Archive
{
    /// <summary>Process Object for Bratania.Services.Archives.Bizlog.Portail</summary>
    public class PortailObject : IPortail
    {
        #region constructor
        /// <summary>
        /// The download later casts this manager to ArchiveManagerObject. With any other type the
        /// cast fails, and the exception is only logged.
        /// </summary>
        public PortailObject(IArchiveManager manager)
        {
            this.Manager = manager;
        }
        #endregion constructor
        #region public methods
        /// <summary>
        /// Returns true without contacting anything.
        /// </summary>
        public bool DownloadDefaultTableOfContentFromProtal()
        {
            return true;
        }
        public void DownloadStandardTableOfContentFromProtal()
        {
            if (ArchiveCapabilities.Instance.OpCoCode != Bratania.Shell.Kernel.ServiceOpCoCodeEnum.SageKoala)
            {
                try
                {
                    Bratania.Shell.Model.EvleRa.EvleRaService proxy = new Bratania.Shell.Model.EvleRa.EvleRaService();
                    BrataniaConfigurationInfo configurationInfo = Manager.MainManager.BrataniaMainManager.SharedManager.LoadConnexionConfiguration();
                    // The proxy keeps its default URL when the configured one is null or empty.
                    if (!string.IsNullOrEmpty(configurationInfo.DeclarationSageUrl))
                    {
                        proxy.Url = configurationInfo.DeclarationSageUrl;
                    }
                    // The web proxy is chosen for the final service URL. The service's default
                    // proxy is left in place when none is returned.
                    System.Net.IWebProxy passportProxy = Manager.MainManager.BrataniaMainManager.SharedManager.PortailSage.GetWebProxy(proxy.Url);

                    if (passportProxy != null)
                    {
                        proxy.Proxy = passportProxy;
                    }

                    // The login check comes after the proxy setup but before any remote call, so
                    // no request is sent when there is no login.
                    if (Manager.MainManager.BrataniaMainManager.SharedManager.GetAuthorizationPortalLogin() == null)
                    {
                        return;
                    }

                    // A null result saves nothing. Any non-null array, even an empty one, is
                    // passed to _saveSummary inside the transaction.
                    Bratania.Shell.Model.EvleRa.StandardSummary[] summaries = proxy.GetStandardSummaries();

                    if (summaries != null)
                    {
                        using (UbiTransactionScope scope = new UbiTransactionScope(Manager.MainManager))
                        {
                            ((ArchiveManagerObject)Manager)._saveSummary(summaries);
                            scope.Commit();
                        }
                    }

                }
                catch (Exception ex) { UbiLog.Exception(ex); }
            }
        }

        /// <summary>
        /// Nothing is done when the cache is initialized.
        /// </summary>
        public void CacheInitialized()
        {
        }



        #endregion public methods

        #region properties
        public IArchiveManager Manager { get; }
        #endregion properties
    }
}
