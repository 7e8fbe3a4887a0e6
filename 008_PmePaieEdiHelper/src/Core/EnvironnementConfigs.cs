/*
 * Maps the selected environment to base URLs. One data-services root is shared by the rate API and
 * the listing API, and the portal service has its own address. Any value other than Dev, PreProd
 * and Qa takes the default address in both switches.
 */
using PmePaieEdiHelper.ComModels;

namespace PmePaieEdiHelper.Core
{
    public class EnvironnementConfigs
    {
        private readonly EnEnvironement _environement;

        private string GetRootUrl()
        {
            switch (this._environement)
            {                
                case EnEnvironement.Dev:
                    // Dev points both roots at a local server on port 3000.
                    return "http://127.0.0.1:3000/";
                case EnEnvironement.PreProd:
                    return "https://dataservices-staging.payroll-vendor.example/";
                case EnEnvironement.Qa:
                    return "https://dataservices-qa.payroll-vendor.example/";
                default:
                    return "https://dataservices.payroll-vendor.example/";
            }
        }

        /// <summary>
        /// Both API paths end with a slash, so the helpers append sub-paths such as crm/ or list/
        /// directly.
        /// </summary>
        public string UrlTauxAt() => this.GetRootUrl() + "api/tauxat/v1/";

        public string UrlBpij() => this.GetRootUrl() + "api/bpij/v1/";

        public string UrlEdiPortalService()
        {
            switch (_environement)
            {
                case EnEnvironement.Dev:
                    return "http://127.0.0.1:3000/";
                case EnEnvironement.PreProd:
                    return "https://edi-qa.payroll-vendor.example/ediportalservice.asmx";
                case EnEnvironement.Qa:
                    return "https://edi-qa.payroll-vendor.example/ediportalservice.asmx/";
                default:
                    return "https://edi.payroll-vendor.example/ediportalservice.asmx";
            }
        }

        public EnvironnementConfigs(EnEnvironement env)
        {
            _environement = env;
        }
    }
}
