namespace Valdaza.Kernel.Core.Server
{
    using Valdaza.Kernel.Core.CoreInterface;

    /// <summary>
    /// Server extender.
    /// </summary>
    public abstract class IServerExtender : IEngineExtender
    {
    }
}
