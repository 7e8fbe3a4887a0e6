using System.Collections.Generic;
using System.Linq;

namespace Valdera.Kernel.Http
{
    /// <summary>
    /// The session handlers of the application. When an HTTP session ends, every handler session
    /// whose key is the HTTP session key, or starts with it followed by '_' (one per site), is
    /// invalidated.
    /// </summary>
    public static class SbfSessionHandlerRegistry
    {
        private static readonly List<ISessionHandler> _handlers = new List<ISessionHandler>();

        public static void RegisterSessionHandler(ISessionHandler handler)
        {
            lock (_handlers)
            {
                _handlers.Add(handler);
            }
        }

        internal static void EndSession(string httpSessionKey)
        {
            ISessionHandler[] handlers;
            lock (_handlers)
            {
                handlers = _handlers.ToArray();
            }
            foreach (var handler in handlers)
            {
                var keys = handler.GetSessionList(null).Keys
                    .Where(k => k == httpSessionKey || k.StartsWith(httpSessionKey + "_")).ToList();
                foreach (var key in keys)
                    handler.InvalidateSession(key);
            }
        }
    }
}
