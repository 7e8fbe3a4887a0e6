/*
 * Models a JSON response that carries query parameters, a status, an identifier, a count and a
 * list of result entries, and exposes it through IPasResultResponse. Concrete types back the
 * properties so that Newtonsoft.Json can build them, while the interface hands out their interface
 * views.
 */
using Newtonsoft.Json;
using Sage.EdiPostFront.ComModels.Pas;
using Sage.EdiPostFront.ComModels.Pas.PasResultCrm;
using Sage.EdiPostFront.PasModels;
using System.Collections.Generic;

namespace Sage.EdiPostFront.PasModel.PasResultCrm
{
    public class PasResultResponse : IPasResultResponse
    {
        public PasQueryParameters Parameters { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PasResultStatus Status { get; set; }

        public string CrmID { get; set; }

        /// <summary>
        /// Taken from the JSON as given, and nothing ties it to the number of entries in Data.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Left out of the output when it is null at serialization.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<PasResultCrm> Data { get; set; }

        IPasQueryParameters IPasResultResponse.Parameters => Parameters;
        PasResultStatus IPasResultResponse.Status => Status;
        string IPasResultResponse.CrmID => CrmID;
        int IPasResultResponse.Count => Count;
        /// <summary>
        /// Returns an empty array when Data was absent from the JSON. Each call
        /// returns a new array.
        /// </summary>
        IPasResultCrm[] IPasResultResponse.Data =>
            Data?.ToArray() ?? new IPasResultCrm[0];
    }
}
