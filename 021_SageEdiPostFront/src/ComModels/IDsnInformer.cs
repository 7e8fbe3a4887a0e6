/*
 * COM interface for one indicator row of four ints; GetIndicatorByPeriodSiren returns arrays of
 * them and OAuthDsnInformer implements it.
 */
using System.Runtime.InteropServices;
using Sage.EdiPostFront.ComModels;

namespace Sage.EdiPostFront.ComModels
{
    [ComVisible(true)]
    [Guid("A4F009E1-1A72-4633-8D9F-134A7AAC6CCB")]
    public interface IDsnInformer
    {
        int Nature { get; set; }
        int Status { get; set; }
        int SendMode { get; set; }
        int Count { get; set; }
    }
}
