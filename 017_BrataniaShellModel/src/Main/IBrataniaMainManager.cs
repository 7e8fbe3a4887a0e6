using Bratania.Shell.Model.Shared;

namespace Bratania.Shell.Model.Main
{
    /// <summary>
    /// Interface IBrataniaMainManager: the shell's main manager, which the services' main
    /// managers import.
    /// </summary>
    public interface IBrataniaMainManager
    {
        IBrataniaSharedManager SharedManager { get; }
    }
}
