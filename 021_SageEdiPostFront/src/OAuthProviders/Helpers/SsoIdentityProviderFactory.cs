using Sage.CloudID.OAuthClient;
using Sage.EdiPostFront.ComModels;
using Sage.EdiPostFront.Extensions;
using Sage.EdiPostFront.OAuthProviders.Contracts;
using Sage.EdiPostFront.OAuthProviders.Helpers;
using System;
using System.Collections.Generic;
using System.Net;

namespace Sage.EdiPostFront.OAuthProviders.Helpers
{
    /// <summary>
    /// Picks and builds the identity provider that matches an authorisation type.
    /// </summary>
    public static class SsoIdentityProviderFactory
    {
        /// <summary>
        /// Always false here, so the SageID branch always builds the Edi provider.
        /// </summary>
        static bool SageIdStandardProviderImplementation = false;
        public const string audienceKey = "audience";

        /// <summary>
        /// Create an instance of IIIdentityServiceProxy concrete type.
        /// </summary>
        /// <param name="ssoIdentityMode"></param>
        /// <param name="environment"></param>
        /// <param name="proxy">Proxy WebBox http usde for SageEdi request</param>
        /// <param name="userInteract">True to used of suppress interaction</param>
        /// <param name="clientId"></param>
        /// <param name="scope"></param>
        /// <param name="extraParameters"></param>
        /// <param name="getUrlEdiOnline"></param>
        /// <param name="_getLoginResultDetails"></param>
        /// <returns></returns>
        public static IIdentityServiceProxy CreateSsoIdentityProvider(enAuthorisationType ssoIdentityMode, enEnvironement environment, IWebProxy proxy, bool userInteract, string clientId, string scope, Dictionary<string, string> extraParameters, Func<string, string> getUrlEdiOnline, out Func<string> _getLoginResultDetails)
        {
            var cloudIdEnvironment = environment.GetCloudIdPlatform();

            // Each branch sets the out delegate; only the CloudID providers supply login details.
            if(ssoIdentityMode == enAuthorisationType.CloudIDOAUthStd)
            {
                var provider = new IdentityCloudIdOauthProvider(cloudIdEnvironment, clientId, scope, extraParameters).SetProxy(proxy);
                _getLoginResultDetails = provider.GetLoginResultDetails;
                return provider;
            }
            else if (ssoIdentityMode == enAuthorisationType.CloudIDOAUthSage)
            {
                string audience = null;
                // The audience is optional and stays null when the extra parameters do not hold
                // it. A null dictionary throws here.
                if (extraParameters.ContainsKey(audienceKey))
                {
                    audience = extraParameters[audienceKey];
                }

                var cloudIdOptions = new IdentityCloudIdSageProvider.SageCloudIdOptions()
                { 
                    ForceUserInteraction = null,
                    SuppressUserInteraction = !userInteract,
                    StoragePartition = null,
                    UiLocales = null,
                    DeviceName = null
                };
                // Builds the log line but does not use it, so provider log messages are dropped.
                Action<LogLevel, string> loginHandler = (LogLevel level, string msg) =>
                {
                    var log = $"[{level.ToString()}] {msg}";
                };

                var provider = new IdentityCloudIdSageProvider(cloudIdEnvironment, clientId, audience, scope, cloudIdOptions, loginHandler).SetProxy(proxy);
                _getLoginResultDetails = provider.GetLoginResultDetails;
                return provider;
            }
            else
            {
                _getLoginResultDetails = null;
                if (SageIdStandardProviderImplementation)
                {
                    var sageIdOptions = new IdentitySageIdStdProvider.SageSageIdOptions() { ForceUserInteraction = null, SuppressUserInteraction = !userInteract };
                    Action<SageID.OAuthClientLibrary.Interfaces.LogLevel, string> loginHandler = (SageID.OAuthClientLibrary.Interfaces.LogLevel level, string msg) =>
                    {
                        var log = $"[{level.ToString()}] {msg}";
                    };

                    return new IdentitySageIdStdProvider(environment, proxy, clientId, scope, sageIdOptions, loginHandler);

                }
                else
                {
                    return new IdentitySageIdEdiProvider(environment, proxy, clientId, scope, userInteract, getUrlEdiOnline);

                }
            }
        }

        /// <summary>
        /// Create an instance of IIIdentityServiceProxy concrete type.
        /// </summary>
        /// <param name="useSsoCloudID">Use AuthentificationProvider based CloudIdOauth's WidowBrowser or EdiOnline's  AuthentificationProvider based on default Browser</param>
        /// <param name="environement">Environnement used for Edi Service</param>
        /// <param name="proxy">IWebProxy used for all http request</param>
        /// <param name="userInteract">true force interaction throw UI, false try to solve connection without interaction (could start browser with callback on certain providers)</param>
        /// <param name="clientId">Edi CloudId clientId</param>
        /// <param name="scope">authorisation scope used ex. "openid profile email edi.online"</param>
        /// <param name="getUrlEdiOnline">Method to request Url to EdiOnline</param>
        /// <param name="_getLoginResultDetails">Method to request Login Result Details (null if not used by provider)</param>
        /// <returns></returns>
        public static IIdentityServiceProxy CreateSsoIdentityProvider(bool useSsoCloudID, enEnvironement environement, IWebProxy proxy, bool userInteract, string clientId, string scope, Dictionary<string, string> extraParameters, Func<string, string> getUrlEdiOnline, out Func<string> _getLoginResultDetails)
        {
            // Maps the boolean onto the enum: true gives CloudIDOAUthSage and false gives
            // SageIDOAUth. CloudIDOAUthStd cannot be chosen through this overload.
            return CreateSsoIdentityProvider(useSsoCloudID ? enAuthorisationType.CloudIDOAUthSage : enAuthorisationType.SageIDOAUth, environement, proxy, userInteract, clientId, scope, extraParameters, getUrlEdiOnline, out _getLoginResultDetails);
        }

    }
}
