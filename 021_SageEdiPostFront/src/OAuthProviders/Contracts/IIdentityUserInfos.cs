/*
 * Contract that turns an access token into the user's claims, offered as a blocking call and as a
 * Task.
 */
using Sage.EdiPostFront.OAuthProviders.Contracts;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Sage.EdiPostFront.OAuthProviders.Contracts
{
    public interface IIdentityUserInfos
    {
        Task<System.Collections.Generic.IEnumerable<Claim>> GetUserInfoAsync(string accessToken);
        System.Collections.Generic.IEnumerable<Claim> GetUserInfo(string accessToken);
    }
}
