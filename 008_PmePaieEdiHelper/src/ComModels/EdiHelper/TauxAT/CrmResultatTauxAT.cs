/*
 * Availability of a TauxAT CRM result, serialized as "disponible" or "nonRestitue" through
 * EnumMember values.
 */
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiHelper.TauxAT
{
    [Guid("4CE2BF98-6830-4560-B55E-CC3F0C99821D")]
    [ComVisible(true)]
    public enum CrmResultatTauxAT
    { 
        [EnumMember(Value = "disponible")] Disponible,
        [EnumMember(Value = "nonRestitue")] NonRestitue
    }
}
