namespace Valdaza.Kernel.Core.CoreInterface
{
    /// <summary>
    /// Marker of an object that carries an action (action elements, menu nodes).
    /// </summary>
    public interface ValdazaActionSource
    {
    }
}
