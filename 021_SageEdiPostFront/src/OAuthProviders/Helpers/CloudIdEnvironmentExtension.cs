/*
 * Maps a CloudID environment value to the host name its sign-in pages use.
 */
using Sage.EdiPostFront.OAuthProviders.Contracts;

namespace Sage.EdiPostFront.OAuthProviders.Helpers
{
    /// <summary>
    /// Gives the CloudID sign-in domain of a platform.
    /// </summary>
    public static class CloudIdEnvironmentExtension
    {
        public static string GetCloudIdDomain(this CloudIdEnvironment environment)
        {
            switch (environment)
            {
                case CloudIdEnvironment.Preview:
                    return "id-preview.vendor.example";
                case CloudIdEnvironment.Shadow:
                    return "id-shadow.vendor.example";
                // Prod and any other value, including an undefined one cast to the enum, get the
                // production domain.
                default:// Prod
                    return "id.vendor.example";
            }
        }
    }
}
