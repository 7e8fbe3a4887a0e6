using System.Collections.Generic;
using System.Web.SessionState;

namespace Valdera.Kernel.Http
{
    /// <summary>
    /// The kernel's session of a browser, kept in its ASP.NET session: its key, the device
    /// capabilities found when it started, and one Context per key (site or page).
    /// Spiders share one session per site and handler (they send no cookie back).
    /// </summary>
    public class UbiHttpSession
    {
        internal const string SessionItemName = "Valdera.Kernel.Http.UbiHttpSession";

        /// <summary>
        /// Values kept for one key of the session for the whole session.
        /// </summary>
        public class Context
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            public string Key { get; private set; }

            public Context(string key)
            {
                Key = key;
            }

            public object this[string name]
            {
                get
                {
                    lock (_values)
                    {
                        object value;
                        return _values.TryGetValue(name, out value) ? value : null;
                    }
                }
                set
                {
                    lock (_values)
                    {
                        _values[name] = value;
                    }
                }
            }
        }

        private readonly Dictionary<string, Context> _contexts = new Dictionary<string, Context>();
        private bool _isEnd;

        public UbiHttpSession(string key, DeviceCaps deviceCapabilities, bool isShared)
        {
            Key = key;
            DeviceCapabilities = deviceCapabilities;
            IsShared = isShared;
        }

        /// <summary>The key the session handlers use for this session.</summary>
        public string Key { get; private set; }

        public DeviceCaps DeviceCapabilities { get; private set; }

        /// <summary>True for a session shared by several ASP.NET sessions (spiders).</summary>
        public bool IsShared { get; private set; }

        public bool IsEnd()
        {
            return _isEnd;
        }

        /// <summary>
        /// The context of that key, created on first use.
        /// </summary>
        public Context GetContext(string key)
        {
            lock (_contexts)
            {
                Context context;
                if (!_contexts.TryGetValue(key, out context))
                {
                    context = new Context(key);
                    _contexts[key] = context;
                }
                return context;
            }
        }

        /// <summary>
        /// Ends the session when its ASP.NET session ends (a shared session outlives them) and
        /// invalidates the registered handlers' sessions of its key.
        /// </summary>
        internal void End()
        {
            if (IsShared || _isEnd)
                return;
            _isEnd = true;
            SbfSessionHandlerRegistry.EndSession(Key);
        }

        internal static UbiHttpSession From(HttpSessionState session)
        {
            return session == null ? null : session[SessionItemName] as UbiHttpSession;
        }
    }
}
