/*
 * One BPIJ entry exposed to COM: its publication timestamp and a fileToken string.
 */
using System;
using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels.EdiHelper.Bpij
{
    [Guid("2A1F4658-98B2-436C-858A-60E869DEE2AD")]
    [ComVisible(true)]
    public interface IBpijItem
    {
        DateTime publication { get; }
        string fileToken { get; }
    }
}
