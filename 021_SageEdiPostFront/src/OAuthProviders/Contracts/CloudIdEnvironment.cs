/*
 * Three identity platforms; GetCloudIdPlatform maps each enEnvironement onto one of them.
 */
namespace Sage.EdiPostFront.OAuthProviders.Contracts
{
    public enum CloudIdEnvironment
    {
        Preview,
        Shadow,
        Prod
    }
}
