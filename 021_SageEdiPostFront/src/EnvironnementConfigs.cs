/*
 * Maps one deployment environment, fixed at construction, to the endpoint name and base addresses
 * of each remote service. Every property recomputes its value through a switch expression on each
 * read, so the stored value is the only state and no call order matters after construction.
 */
using Sage.EdiPostFront.ComModels;

namespace Sage.EdiPostFront
{
    public class EnvironnementConfigs
    {
        /// <summary>
        /// Set once in the constructor and read by every property.
        /// </summary>
        private readonly enEnvironement _environement;

        /// <summary>
        /// Dev and Qa share one endpoint name; PreProd and any other unmatched value take the last
        /// arm.
        /// </summary>
        public string EdiEndpoint => _environement switch
        {
            enEnvironement.Dev or enEnvironement.Qa => "EdiPortalServiceSoapDev",
            enEnvironement.Prod => "EdiPortalServiceSoapProd",
            _ => "EdiPortalServiceSoapPreProd",
        };

        /// <summary>
        /// Same grouping as EdiEndpoint: Dev and Qa share a local address, and anything unlisted
        /// gets the default.
        /// </summary>
        public string UrlEdiPortal => _environement switch
        {
            enEnvironement.Dev or enEnvironement.Qa => "http://localhost:51203/",
            enEnvironement.Prod => "https://portal.example/",
            _ => "https://portal-qa.example/",
        };

        public string UrlEdiOnlinePortal => _environement switch
        {
            enEnvironement.Dev or enEnvironement.Qa => "http://localhost:64540/",
            enEnvironement.Prod => "https://tracking.example/",
            _ => "https://tracking-test.example/",
        };

        /// <summary>
        /// Here PreProd and Qa each get their own address, and the default arm serves Prod and any
        /// other value.
        /// </summary>
        public string UrlPas => _environement switch
        {
            enEnvironement.Dev => "http://localhost:7071/api/pas/v1",
            enEnvironement.PreProd => "https://pas-staging.example/api/pas/v1",
            enEnvironement.Qa => "https://pas-qa.example/api/pas/v1",
            _ => "https://pas.example/api/pas/v1",
        };

        public string UrlFpoc => _environement switch
        {
            enEnvironement.Dev => "https://localhost:44341/api/fpocs",
            enEnvironement.PreProd => "https://fpoc-staging.example/api/fpocs",
            enEnvironement.Qa => "https://fpoc-qa.example/api/fpocs",
            _ => "https://fpoc.example/api/fpocs",
        };

        /// <summary>
        /// Dev, Prod and Qa each get their own address; PreProd falls through to the default arm.
        /// </summary>
        public string UrlEdiFront => _environement switch
        {
            enEnvironement.Dev => "http://localhost:58443/",
            enEnvironement.Prod => "https://upload.example/",
            enEnvironement.Qa => "https://upload-dev.example",
            _ => "https://upload-test.example/",
        };

        public string UrlAuthApi => _environement switch
        {
            enEnvironement.Dev => "https://localhost:44376/api",
            enEnvironement.PreProd => "https://auth-staging.example/api",
            enEnvironement.Qa => "https://auth-qa.example/api",
            _ => "https://auth.example/api",
        };

        /// <summary>
        /// The value is stored without checks, so an undefined enum value resolves through each
        /// property's default arm.
        /// </summary>
        public EnvironnementConfigs(enEnvironement env)
        {
            _environement = env;
        }
    }
}
