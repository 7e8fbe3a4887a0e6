using Bratania.Shell.Model.Services;

namespace Bratania.Shell.Bizlog.Services
{
    /// <summary>
    /// The capabilities of the installed product, set once at the start.
    /// </summary>
    public static class ServiceCapabilities
    {
        public static BrataniaServiceCapabilities Instance { get; set; }
    }
}
