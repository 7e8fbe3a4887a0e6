/*
 * Fetches FPOC records over HTTP. GetLastsForSiren builds a sub-path, and Get<T> prefixes the
 * environment's FPOC base address, adds authorization and Accept headers, downloads the JSON body
 * and converts it. Any failure is logged and yields the type's default, so callers get null
 * instead of an exception.
 */
using System.Net;
using System.Text;
using Sage.Edi.Declarations.Data.Common;
using Sage.EdiPostFront.ComModels;
using Sage.EdiPostFront.Core;
using Sage.EdiPostFront.FpocModels;

namespace Sage.EdiPostFront
    {
    public class EdiFpocClient : IEdiFpocClient
        {
        private EdiPostFrontManager Manager { get; set; }

        /// <summary>
        /// A new EnvironmentConfigs is built on each read from the manager's current environment,
        /// so a change of environment applies to the next request. The gateway option is left off.
        /// </summary>
        private EnvironmentConfigs Config => new EnvironmentConfigs(Manager.Environement);

        public EdiFpocClient(EdiPostFrontManager manager)
            {
            Manager = manager;
            }

        private string FpocApiUrl => Config.UrlFpoc;

        public IFpoc[] GetLastsForSiren(string siren)
            {
            var fpocs = Get<Fpoc[]>("/LastsForSiren/" + siren);
            return fpocs;
            }

        private T Get<T>(string subUrl)
            {
            try
                {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    {
                    Manager.OAuthHelper.SetFrontApiAuthorizationHeaders(client, TypeFlux.Fpoc);
                    client.Headers.Add(HttpRequestHeader.Accept.ToString(), "application/json");
                    var response = client.DownloadString($"{FpocApiUrl}{subUrl}");
                    var converted = WebServiceHelper.ConvertWebServiceResult<T>(response);
                    return converted;
                    }
                }
            catch (System.Exception ex)
                {
                Log.Error(ex);
                return default;
                }
            }
        }
    }
