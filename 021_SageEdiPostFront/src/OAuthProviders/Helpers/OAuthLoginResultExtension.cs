/*
 * Renders an OIDC LoginResult as readable text: a Tokens section with the id, access and refresh
 * tokens written in full, then a Claims section.
 */
using IdentityModel.OidcClient;
using System.Text;

namespace Sage.EdiPostFront.OAuthProviders.Helpers
{
    public static class OAuthLoginResultExtension
    {
        public static string GetLoginResultDetails(this LoginResult result)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Tokens");
            sb.AppendLine("------");
            sb.AppendLine($"id_token: {result.IdentityToken}");
            sb.AppendLine($"access_token: {result.AccessToken}");
            sb.AppendLine($"refresh_token: {result.RefreshToken}");
            sb.AppendLine();
            sb.AppendLine("Claims");
            sb.AppendLine("------");
            foreach (var claim in result.User.Claims)
            {
                // One line per user claim as "type: value"; a claim sub with value 42 prints "sub:
                // 42".
                sb.AppendLine(claim.Type + ": " + claim.Value);
            }
            return sb.ToString();
        }
    }
}
