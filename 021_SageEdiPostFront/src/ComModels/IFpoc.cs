/*
 * COM interface for one Fpoc record: SiretDeclarant, Siren, Nic and Ensemble identifiers,
 * Publication and Production dates, Producteur and Porteur strings and the XmlContent; Fpoc
 * implements it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Sage.EdiPostFront.ComModels;

namespace Sage.EdiPostFront.ComModels
{
    [ComVisible(true)]
    [Guid("FBA327E5-11B2-4F37-BFA9-0C369985D6CE")]
    public interface IFpoc
    {
        string SiretDeclarant { get; set; }
        string Siren { get; set; }
        string Nic { get; set; }
        string Ensemble { get; set; }
        DateTime Publication { get; set; }
        DateTime Production { get; set; }
        string Producteur { get; set; }
        string Porteur { get; set; }
        string XmlContent { get; set; }
    }
}
