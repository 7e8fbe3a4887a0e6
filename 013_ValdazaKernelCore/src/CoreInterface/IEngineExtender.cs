namespace Valdaza.Kernel.Core.CoreInterface
{
    /// <summary>
    /// Marker of an engine extender: an object registered on the server under a name
    /// ("LoaderMonitor", "ResourceManager", "RenderEngineExtender"...) and looked up by the part
    /// of the engine it extends.
    /// </summary>
    public interface IEngineExtender
    {
    }
}
