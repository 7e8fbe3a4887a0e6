/*
 * Reads OpenID Connect data for a token. The issuer is taken from the JWT's iss claim, its
 * discovery document is fetched and cached per issuer, and the userinfo endpoint named there is
 * called with the token. Other helpers parse JWTs without validating them and pretty-print their
 * header and payload. Every network step blocks on a Task's Result, so callers wait synchronously.
 */
using IdentityModel.Client;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Text;

namespace Sage.EdiPostFront.OAuthProviders.Helpers
{
    public static class OpenIdHelper
    {
        /// <summary>
        /// Lives for the process; keys are issuer strings exactly as given, so two issuers
        /// differing only by a trailing slash get separate managers for the same endpoint.
        /// </summary>
        static readonly ConcurrentDictionary<string, ConfigurationManager<OpenIdConnectConfiguration>> _configurationManagers = new ConcurrentDictionary<string, ConfigurationManager<OpenIdConnectConfiguration>>();

        public static OpenIdConnectConfiguration GetOpenIdConnectConfiguration(string issuer)
        {
            // Check-then-add: two threads racing on a new issuer may each build a manager; TryAdd
            // keeps the first, and the other thread uses its own for this call only.
            if (!_configurationManagers.TryGetValue(issuer, out ConfigurationManager<OpenIdConnectConfiguration> manager))
            {
                var httpClient = new HttpClient();
                // Trimming avoids a double slash before /.well-known/openid-configuration when the
                // issuer ends with one.
                var openIdEndpoint = issuer.TrimEnd('/') + "/.well-known/openid-configuration";
                manager = new ConfigurationManager<OpenIdConnectConfiguration>(openIdEndpoint, new OpenIdConnectConfigurationRetriever(), httpClient);
                _configurationManagers.TryAdd(issuer, manager);
            }

            // The manager fetches once and then serves its cached copy until a refresh is due;
            // Result blocks and wraps failures in AggregateException.
            var result = manager.GetConfigurationAsync();
            return result.Result; ;
        }

        internal static string GetUserInfosEndPoint(string issuer)
        {
            var edc = GetOpenIdConnectConfiguration(issuer);
            return edc.UserInfoEndpoint;
        }

        public static UserInfoResponse GetOAuthUserInfosResponse(string accessToken)
        {
            // The issuer is read from the token without validation, and the userinfo endpoint is
            // whatever that issuer's discovery document names.
            var issuer = GetIssuerFromAccessToken(accessToken);
            string userInfosEndPoint = GetUserInfosEndPoint(issuer);

            var httpClient = new HttpClient();
            var request = new UserInfoRequest { Address = userInfosEndPoint, Token = accessToken };

            var response = httpClient.GetUserInfoAsync(request);
            return response.Result; ;
        }

        public static JwtSecurityToken ReadJwtToken(string token)
        {
            var tokenHandler = new JwtSecurityTokenHandler();
            bool cr = tokenHandler.CanReadToken(token);
            // A string not in JWT form yields null here instead of an exception.
            if (!cr) return null;
            var result = tokenHandler.ReadJwtToken(token);
            return result;
        }

        public static string DecodeJwtToken(JwtSecurityToken result)
        {
            // ToString gives header JSON and payload JSON joined by a dot, as {header}.{payload}.
            var value = result.ToString();
            var tokenList = new List<string>();
            int nextIndex;
            var nextValue = value;
            do
            {
                // Each "}.{" ends one part: for {a}.{b}, index 2 puts "{a}" in the list and leaves
                // "{b}", which the line after the loop adds.
                nextIndex = nextValue.IndexOf("}.{");
                if(nextIndex >= 0)
                {
                    tokenList.Add(nextValue.Substring(0, nextIndex+1));
                    nextValue = nextValue.Substring(nextIndex+2);
                }
            }
            while (nextIndex > -1);
            tokenList.Add(nextValue);

            var sb = new StringBuilder();
            foreach (string item in tokenList)
            {
                if (sb.Length > 0)
                {
                    sb.AppendLine();
                }
                // Each part is parsed and re-serialized with indentation, with a blank line
                // between parts.
                var obj = JToken.Parse(item);
                var indent = obj.ToString();
                sb.AppendLine(indent);
            }
            return sb.ToString();
        }

        public static string GetIssuerFromAccessToken(string token)
        {
            // No CanReadToken check here, so a non-JWT string makes ReadJwtToken throw rather than
            // return null.
            var result = new JwtSecurityTokenHandler().ReadJwtToken(token);
            return result?.Issuer;
        }

        public static DateTime? GetValidToFromAccessToken(string token)
        {
            var result = new JwtSecurityTokenHandler().ReadJwtToken(token);
            // ValidTo is in UTC and is DateTime.MinValue when the token has no exp claim.
            return result?.ValidTo;
        }

        public static bool IsJwtAuthenticationToken(string token)
        {
            // Null or empty input throws instead of returning false.
            if (string.IsNullOrEmpty(token))
                throw new ArgumentException("Le token d'authorization est null ou vide", nameof(token));

            var handler = new JwtSecurityTokenHandler();
            // Only the format is checked; neither signature nor lifetime is validated.
            bool canReadJWT = handler.CanReadToken(token);

            return canReadJWT;
        }
    }
}
