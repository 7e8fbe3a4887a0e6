using System.Collections.Generic;

namespace Valdera.Kernel.Http
{
    /// <summary>
    /// Keeps sessions of its own on top of the HTTP sessions; registered with
    /// SbfSessionHandlerRegistry so that their sessions end with the HTTP session.
    /// </summary>
    public interface ISessionHandler
    {
        /// <summary>The handler's sessions by key.</summary>
        Dictionary<string, ISession> GetSessionList(object filter);

        /// <summary>Ends the session of that key.</summary>
        void InvalidateSession(string sessionKey);
    }
}
