using System.Runtime.InteropServices;

namespace PmePaieEdiHelper.ComModels
{
    /// <summary>
    /// Selects the portal configuration; it is exposed to COM, so the order of members matters.
    /// </summary>
    [Guid("63462A26-8B94-410B-AB5B-23ABC6C4F1F8")]
    [ComVisible(true)]
    public enum EnEnvironement
    {
        Dev,
        PreProd,
        /// <summary>
        /// Environement pour la production.
        /// </summary>
        Prod,
        /// <summary>
        /// Interne à la Dev.
        /// </summary>
        Qa
    }
}
