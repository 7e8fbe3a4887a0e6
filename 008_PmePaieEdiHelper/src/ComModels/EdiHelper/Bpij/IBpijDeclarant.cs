/*
 * COM-visible, read-only view of one declarant: its siret and the array of declarations returned
 * for it.
 */
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiHelper.Bpij
{
    [Guid("12E53C3B-407A-4EB4-9BA9-73A2BC52463D")]
    [ComVisible(true)]
    public interface IBpijDeclarant
    {
        string siret { get; }
        IBpijDeclare[] Declares { get; }
    }
}
