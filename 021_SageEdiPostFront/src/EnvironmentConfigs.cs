/*
 * Maps an enEnvironement to the address, endpoint name, cloud identity environment and API key of
 * each EDI service. Every property recomputes its value from the two fields set by the
 * constructor, so an instance is a fixed view of one environment. When useGateway is true, UrlPas
 * and UrlFpoc become paths under UrlGateway instead of their own hosts. Each Localhost address
 * passes through Localhost, which can move it to another root through an environment variable.
 */
using Sage.EdiPostFront.ComModels;
using System;
using Sage.EdiPostFront.OAuthProviders.Contracts;

namespace Sage.EdiPostFront
{
    public class EnvironmentConfigs
    {
        private readonly enEnvironement _environment;
        private readonly bool _useGateway;

        /// <summary>
        /// PreProd falls to the default branch, and Dev, Qa and Localhost share one endpoint name.
        /// </summary>
        public string EdiEndpoint
        {
            get
            {
                switch (_environment)
                {
                    case enEnvironement.Dev:
                    case enEnvironement.Qa:
                    case enEnvironement.Localhost:
                        return "EdiPortalServiceSoapDev";
                    case enEnvironement.Prod:
                        return "EdiPortalServiceSoapProd";
                    default:
                        return "EdiPortalServiceSoapPreProd";
                }
            }
        }
        
        /// <summary>
        /// PreProd and Qa both land in the default branch and get the same address.
        /// </summary>
        public string UrlEdiPortal
        {
            get
            {
                switch (_environment)
                {
                    case enEnvironement.Localhost:
                        return Localhost("http://localhost:51203/");
                    case enEnvironement.Dev:
                        return "https://edi-dev.vendor.example/";
                    case enEnvironement.Prod:
                        return "https://edi.vendor.example/";
                    default:
                        return "https://edi-qa.vendor.example/";
                }
            }
        }

        /// <summary>
        /// As with UrlEdiPortal, PreProd and Qa share the default address.
        /// </summary>
        public string UrlEdiOnlinePortal
        {
            get
            {
                switch (_environment)
                {
                    case enEnvironement.Localhost:
                        return Localhost("http://localhost:64540/");
                    case enEnvironement.Dev:
                        return "https://edisuivi-dev.vendor.example/";
                    case enEnvironement.Prod:
                        return "https://suivi-edi.vendor.example/";
                    default:
                        return "https://suivi-test-edi.vendor.example/";
                }
            }
        }

        public string UrlPas
        {
            get
            {
                // With the gateway on, the environment switch is skipped. For Prod this gives
                // UrlGateway's Prod host followed by /api/pas/v1.
                if(_useGateway)
                {
                    return $"{UrlGateway}/api/pas/v1";
                }
                
                // Prod reaches the default branch, as would any value outside the enum.
                switch (_environment)
                {
                    case enEnvironement.Localhost:
                        return Localhost("http://localhost:7071/api/pas/v1");
                    case enEnvironement.PreProd:
                        return "https://pas.staging.edi.vendor.example/api/pas/v1";
                    case enEnvironement.Dev:
                    case enEnvironement.Qa:
                        return "https://edipasfrontqa.vendor.example/api/pas/v1";
                    default:// Prod
                        return "https://pas.edi.vendor.example/api/pas/v1";
                }
            }
        }

        public string UrlFpoc
        {
            get
            {
                // The gateway path ends in /api/fpocs/v1 while the direct hosts end in /api/fpocs,
                // so EdiFpocClient's sub-paths land under different prefixes depending on this
                // flag.
                if (_useGateway)
                {
                    return $"{UrlGateway}/api/fpocs/v1";
                }

                switch (_environment)
                {
                    case enEnvironement.Localhost:
                        return Localhost("https://localhost:44341/api/fpocs");
                    case enEnvironement.PreProd:
                        return "https://edifpocfront-staging-api.vendor.example/api/fpocs";
                    case enEnvironement.Dev:
                    case enEnvironement.Qa:
                        return "https://edifpocfront-qa-api.vendor.example/api/fpocs";
                    default:// Prod
                        return "https://edifpocfront-prod-api.vendor.example/api/fpocs";
                }
            }
        }
        /// <summary>
        /// Qa shares Dev's host here, and PreProd takes the default.
        /// </summary>
        public string UrlEdiFront
        {
            get
            {
                switch (_environment)
                {
                    case enEnvironement.Localhost:
                        return Localhost("http://localhost:58443/");
                    case enEnvironement.Prod:
                        return "https://depot-edi.vendor.example/";
                    case enEnvironement.Dev:
                    case enEnvironement.Qa:
                        return "https://depot-dev-edi.vendor.example/";
                    default:// PreProd
                        return "https://depot-test-edi.vendor.example/";
                }
            }
        }

        /// <summary>
        /// Uses the same grouping as UrlPas and UrlFpoc: Localhost, PreProd, Dev with Qa, and Prod
        /// as the default. It has no gateway variant.
        /// </summary>
        public string UrlAuthApi
        {
            get
            {
                switch (_environment)
                {
                    case enEnvironement.Localhost:
                        return Localhost("https://localhost:44376/api");
                    case enEnvironement.PreProd:
                        return "https://ediauthenticationfront-staging-api.vendor.example/api";
                    case enEnvironement.Dev:
                    case enEnvironement.Qa:
                        return "https://ediauthenticationfront-qa-api.vendor.example/api";
                    default:// Prod
                        return "https://ediauthenticationfront-prod-api.vendor.example/api";
                }
            }
        }

        /// <summary>
        /// Base address with no trailing slash, to which UrlPas and UrlFpoc append their /api
        /// paths.
        /// </summary>
        public string UrlGateway
        {
            get
            {
                switch (_environment)
                {
                    case enEnvironement.Localhost:
                        return Localhost("https://localhost:43099");
                    case enEnvironement.PreProd:
                        return "https://dataservices-staging.vendor.example";
                    case enEnvironement.Dev:
                    case enEnvironement.Qa:
                        return "https://dataservices-qa.vendor.example";
                    default:// Prod
                        return "https://dataservices.vendor.example";
                }
            }
        }

        /// <summary>
        /// Dev maps to Preview and Prod to Prod. Every other value falls through to Shadow.
        /// </summary>
        public CloudIdEnvironment CloudIdEnvironment
        {
            get
            {
                switch (_environment)
                {
                    case enEnvironement.Prod:
                        return CloudIdEnvironment.Prod;
                    case enEnvironement.Dev:
                        return CloudIdEnvironment.Preview;
                    // Shadow utilisé par : localhost, QA et PreProd. Il pourrait y avoir un environement Shadow dédié par app.
                    case enEnvironement.Localhost:
                    default:
                        return CloudIdEnvironment.Shadow;
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, this one has a case for all five members, so only an
        /// integer cast outside the enum reaches the throw.
        /// </summary>
        public string EdiAuthenticationApiKey
        {
            get
            {
                switch (_environment)
                {
                    case enEnvironement.Qa: return "YOUR_DEV_QA_API_KEY";
                    case enEnvironement.Dev:
                    case enEnvironement.Localhost:
                        return "YOUR_DEV_QA_API_KEY";
                    case enEnvironement.PreProd:
                        return "YOUR_PREPROD_API_KEY";
                    case enEnvironement.Prod: return "YOUR_PROD_API_KEY";
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Localhost only: the EDIPOSTFRONT_LOCALHOST_URL environment variable (scheme://host:port), when set,
        /// replaces the scheme, host and port of each address and keeps its path, so one local
        /// server answers for every service over http.
        /// </summary>
        private static string Localhost(string url)
        {
            // Worked case: with the variable set to a root ending in ":9000/", the address of the
            // local FPOC API becomes that root without its trailing slash, followed by
            // "/api/fpocs". An address with no path, such as the local portal, yields the root
            // followed by "/". An empty or unset variable leaves the address unchanged.
            var root = Environment.GetEnvironmentVariable("EDIPOSTFRONT_LOCALHOST_URL");
            if (string.IsNullOrEmpty(root))
                return url;
            return root.TrimEnd('/') + new Uri(url).PathAndQuery;
        }

        /// <summary>
        /// useGateway defaults to false, so callers that omit it, such as EdiFpocClient, always get
        /// the direct service hosts.
        /// </summary>
        public EnvironmentConfigs(enEnvironement environment, bool useGateway = false)
        {
            _environment = environment;
            _useGateway = useGateway;
        }
    }
}
