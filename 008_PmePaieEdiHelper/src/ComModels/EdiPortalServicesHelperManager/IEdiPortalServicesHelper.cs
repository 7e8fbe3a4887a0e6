/*
 * COM contract with one call that takes declaration ids and returns their status bilans as an
 * IDeclarationBilan; the implementation here returns null when the call fails.
 */
using System;


namespace PmePaieEdiHelper.ComModels.EdiPortalServicesHelperManager
{
    using System.Runtime.InteropServices;
    using Models;
    using Models.EdiPortalServices;
    using Newtonsoft.Json;


    [Guid("4A8A6146-86D9-4742-9ECC-B634477A43C2")]
    [ComVisible(true)]
    public interface IEdiPortalServicesHelper
    {
        /// <summary>
        ///  GetDeclarationStatusesInfo
        /// </summary>
        IDeclarationBilan GetDeclarationStatusesInfo(string[] IdDsn);
    }
}
