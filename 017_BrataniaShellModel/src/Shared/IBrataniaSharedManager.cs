namespace Bratania.Shell.Model.Shared
{
    /// <summary>
    /// Interface IBrataniaSharedManager: what the services share (the portal logins...).
    /// </summary>
    public interface IBrataniaSharedManager
    {
        /// <summary>
        /// The login stored for that service name, or null.
        /// </summary>
        BrataniaLogin GetLoginByServiceName(string serviceName);
    }
}
