using System;

namespace PmePaieEdiHelper.ComModels.EdiPortalServicesHelperManager
{
    /// <summary>
    /// Read-only view of the merged JSON and the latest stamp, which is MinValue until a stamped
    /// report is added.
    /// </summary>
    public interface IDeclarationBilan
    {
        string Bilan { get; }

        DateTime LastModificationDateTime { get; }
    }
}
