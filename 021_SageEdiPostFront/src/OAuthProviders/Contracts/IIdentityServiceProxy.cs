/*
 * Contract for getting an access token and disconnecting, in blocking and Task-based forms;
 * SsoIdentityProviderFactory returns implementations.
 */
using Sage.EdiPostFront.OAuthProviders.Contracts;
using System.Threading.Tasks;

namespace Sage.EdiPostFront.OAuthProviders.Contracts
{
    public interface IIdentityServiceProxy
    {
        string GeAccessToken();
        void Disconnect();

        Task<string> GeAccessTokenAsync();
        Task DisconnectAsync();
    }
}
