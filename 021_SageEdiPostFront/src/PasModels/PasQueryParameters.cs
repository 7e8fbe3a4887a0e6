/*
 * Holds the Siret value of a query, exposed through IPasQueryParameters.
 */
using Sage.EdiPostFront.ComModels.Pas;

namespace Sage.EdiPostFront.PasModels
{
    public class PasQueryParameters : IPasQueryParameters
    {
        public string Siret { get; set; }
    }
}
