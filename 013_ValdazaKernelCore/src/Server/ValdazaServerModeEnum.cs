namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// How the server maps sites to folders: one folder per site, one site for the whole
    /// application, or no site folder at all (global site only).
    /// </summary>
    public enum ValdazaServerModeEnum
    {
        MultiSite,
        OneSite,
        NoSite
    }
}
