/*
 * Maps an enEnvironement to its CloudIdEnvironment or its Edi authentication API key by reading
 * one property of a new EnvironmentConfigs.
 */
using Sage.EdiPostFront.ComModels;
using Sage.EdiPostFront.Extensions;
using Sage.EdiPostFront.OAuthProviders.Contracts;
using Sage.EdiPostFront.OAuthProviders.Helpers;

namespace Sage.EdiPostFront.Extensions
{
    public static class EnvironmentExtension
    {
        public static CloudIdEnvironment GetCloudIdPlatform(this enEnvironement environment)
        {
            // A fresh EnvironmentConfigs is built on each call, always with false as its second
            // argument.
            var config = new EnvironmentConfigs(environment, false);

            return config.CloudIdEnvironment;
        }

        public static string GetEdiAuthenticationApiKey(this enEnvironement environment)
        {
            var config = new EnvironmentConfigs(environment, false);

            return config.EdiAuthenticationApiKey;
        }
    }
}
