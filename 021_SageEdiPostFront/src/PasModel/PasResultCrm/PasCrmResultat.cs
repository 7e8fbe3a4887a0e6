/*
 * COM-visible CRM result states whose EnumMember names "disponible" and "nonRestitue" are used by
 * serializers that read EnumMember.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Sage.EdiPostFront.PasModel.PasResultCrm
{
    [Guid("2E6559A8-DAE9-4F80-887E-6544C1BDFEA7")]
    [ComVisible(true)]
    public enum PasCrmResultat
    {
        [EnumMember(Value = "disponible")]
        Disponible,

        [EnumMember(Value = "nonRestitue")]
        NonRestitue
    }
}
