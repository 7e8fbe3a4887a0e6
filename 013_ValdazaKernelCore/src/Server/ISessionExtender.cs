namespace Valdaza.Kernel.Core.Server
{
    using Valdaza.Kernel.Core.CoreInterface;

    /// <summary>
    /// Provides the hook for extending actions at begin of session.
    /// </summary>
    public abstract class ISessionExtender : IEngineExtender
    {
        /// <summary>
        /// Called at the beginning of a request session.
        /// </summary>
        public abstract void BeginRequest();

        /// <summary>
        /// Called at the end of a request session.
        /// </summary>
        public abstract void EndRequest();

        /// <summary>
        /// Reset extender.
        /// </summary>
        public abstract void Reset();
    }
}
