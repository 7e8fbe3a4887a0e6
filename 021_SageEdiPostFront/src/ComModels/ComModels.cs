/*
 * Declares the contract for fetching the latest FPOC records by SIREN, the environments that
 * select each service address, and the authorisation modes a manager can use.
 */
namespace Sage.EdiPostFront.ComModels
{
    #region client integration

    public interface IEdiFpocClient
        {
        IFpoc[] GetLastsForSiren(string siren);
        }
    #endregion

    #region Energements

    public enum enEnvironement
    {
        Prod,
        PreProd,
        Qa,
        Dev,
        Localhost
    }

    public enum enAuthorisationType
    {
        SageIDOAUth,
        CloudIDOAUthStd,
        CloudIDOAUthSage,
        PlatformCertificate
    }
    #endregion
}
