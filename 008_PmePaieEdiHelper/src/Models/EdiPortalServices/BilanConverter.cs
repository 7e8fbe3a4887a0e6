using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace PmePaieEdiHelper.Models.EdiPortalServices
{
    /// <summary>
    /// Write-only converter: reading JSON always throws NotSupportedException.
    /// </summary>
    internal class BilanConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JToken token = JToken.FromObject(value);
            // Values that are not JSON objects are written unchanged.
            if (token.Type != JTokenType.Object)
            {
                token.WriteTo(writer);
                return;
            }

            // Converted XML gives an object when an element occurs once and an array when it
            // repeats. Wrapping these paths makes them arrays in every case, e.g. a single
            // declaration_anomalie becomes [ {...} ]. StatusDetail itself is one object or an array,
            // so the report is looked for at any depth below StatusDetails.
            string pathToArray = "Bilans[*].StatusDetails..AssesmentDocument.BilanBrut";

            List<string> listElementRoot = new List<string>();
            listElementRoot.Add("gipmds:rapport");
            listElementRoot.Add("ns2:rapport");

            List<string> listPath = new List<string>()
            {
                "declaration.declaration_anomalie",
                "declaration.declaration_anomalie[*].environnement.salarie",
                "declaration.declaration_anomalie[*].valeurs.rubrique_associee"
            };

            JObject jsonObject = (JObject)token;
            // Both root prefixes are tried because a report may use either one.
            foreach (string rootNode in listElementRoot)
            {
                foreach (string path in listPath)
                {
                    foreach (var item in jsonObject.SelectTokens(pathToArray + "." + rootNode + "." + path))
                    {
                        if (item == null)
                        {
                            continue;
                        }

                        if (item.Type != JTokenType.Array)
                        {
                            item.Replace(new JArray(item));
                        }
                    }
                }
            }

            jsonObject.WriteTo(writer);
        }
    }
}
