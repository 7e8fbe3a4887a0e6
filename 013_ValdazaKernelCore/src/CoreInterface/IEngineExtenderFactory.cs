namespace Valdaza.Kernel.Core.CoreInterface
{
    /// <summary>
    /// Factory registered on the server in place of an extender: it builds the extender for a
    /// given context ("RenderingContext", the server...).
    /// </summary>
    public interface IEngineExtenderFactory
    {
        /// <summary>Returns the extender for the context, or null when it has none for it.</summary>
        IEngineExtender GetExtender(string contextName, object param);
    }
}
