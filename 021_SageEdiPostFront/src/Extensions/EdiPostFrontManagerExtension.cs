/*
 * Builds an IIdentityServiceProxy from a manager's settings through SsoIdentityProviderFactory,
 * whose boolean overload picks CloudIDOAUthSage when UseSsoCloudID is true and SageIDOAUth
 * otherwise.
 */
using Sage.EdiPostFront.Extensions;
using Sage.EdiPostFront.OAuthProviders.Contracts;
using Sage.EdiPostFront.OAuthProviders.Helpers;
using System;
using System.Collections.Generic;

namespace Sage.EdiPostFront.Extensions
{
    public static class EdiPostFrontManagerExtension
    {
        public static IIdentityServiceProxy CreateIdentityServicePrvider(this EdiPostFrontManager manager,  string clientId, string scope, Dictionary<string, string> extraParameters, bool userInteract, Func<string, string> getUrlEdiOnline, out Func<string> getLoginResultDetails)
        {
            // Environment and proxy come from the manager; client id, scope, extra parameters, the
            // interaction flag and the URL callback come from the caller.
            return SsoIdentityProviderFactory.CreateSsoIdentityProvider(manager.UseSsoCloudID, manager.Environement, manager.Proxy, userInteract, clientId, scope, extraParameters, getUrlEdiOnline, out getLoginResultDetails);
        }

        public static IIdentityServiceProxy CreateIdentityServicePrvider(this EdiPostFrontManager manager, string clientId, string scope)
        {
            var extraParameters = manager.OAuthHelper.ExtraParameters;
            // Short form: extra parameters from OAuthHelper, interaction always allowed, no
            // EdiOnline URL callback, and the login-details delegate discarded.
            return manager.CreateIdentityServicePrvider(clientId, scope, extraParameters, true, null, out _);
        }
    }
}
