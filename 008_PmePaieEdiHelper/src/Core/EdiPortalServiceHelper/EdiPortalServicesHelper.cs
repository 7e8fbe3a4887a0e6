/*
 * Wraps the portal SOAP client for COM callers. The constructor builds one EdiPortalService from
 * the manager's environment, access token and notification email. GetDeclarationStatusesInfo sends
 * the given ids, adds each answer that has StatusDetails to a DeclarationBilan, and returns null
 * after logging any failure.
 */
using PmePaieEdiHelper.ComModels.EdiPortalServicesHelperManager;
using PmePaieEdiHelper.Models.EdiPortalServices;
using System;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace PmePaieEdiHelper.Core.EdiPortalServiceHelper
{
    internal class EdiPortalServicesHelper : IEdiPortalServicesHelper
    {
        private readonly PortalServicesHelperManager _portalServicesHelperManager;
        private EdiPortalService _ediPortalService;
        /// <summary>
        /// A new config is built from the manager's current environment on every read; only the
        /// constructor reads it, so the service URL is fixed at construction.
        /// </summary>
        private EnvironnementConfigs _environnementConfigs => new EnvironnementConfigs(_portalServicesHelperManager.Environement);
        private string PortalServicesApiUrl => _environnementConfigs.UrlEdiPortalService();

        public IDeclarationBilan GetDeclarationStatusesInfo(string[] idDeclaration)
        {
            try
            {
                // Asks the portal for the statuses as zipped XML, which DeclarationBilan unzips.
                var ApiRes = this._ediPortalService.GetDeclarationStatuses(idDeclaration, DocumentFormatEnum.ZipXml);
                var declarationBilan = new DeclarationBilan();
                foreach (var StatusDetails in ApiRes)
                {
                    if (StatusDetails.StatusDetails != null)
                        declarationBilan.AddDeclarationBilan(StatusDetails);
                }
                return declarationBilan;
            }
            catch (SoapException se)
            {
                // SOAP faults and every other exception are logged and turned into null, so no
                // exception reaches the COM caller; a null answer array ends up here too.
                Log.Error(se);
                return null;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// The manager must be stored first, because the URL initializer below reads it through
        /// PortalServicesApiUrl. Both headers go with each GetDeclarationStatuses call, asking for
        /// AccessToken authentication, culture fr-FR and service version "1".
        /// </summary>
        public EdiPortalServicesHelper(PortalServicesHelperManager portalServicesHelperManager)
        {
            _portalServicesHelperManager = portalServicesHelperManager;
            _ediPortalService = new EdiPortalService
            {
                Url = PortalServicesApiUrl,
                AuthenticationHeaderValue = new AuthenticationHeader
                {
                    Method = AuthenticationMethod.AccessToken,
                    AccessToken = _portalServicesHelperManager.AccessToken
                },
                EnvironmentHeaderValue = new EnvironmentHeader
                {
                    Culture = "fr-FR",
                    NotificationEMail = _portalServicesHelperManager.NotificationEmail,
                    ServiceVersion = "1"
                }
            };
        }
    }
}
