using System;

namespace Valdera.Kernel.Remoting
{
    /// <summary>
    /// What changed in a cache since a tick: one entry per changed class, with the commit tick
    /// reached, the id of the cache and its session (which changes at each full invalidation).
    /// </summary>
    [Serializable]
    public class UbiRemotingChangeInfo
    {
        public UbiRemotingChangeInfo(long tick, ClassInfo[] classInfos, string cacheId, long sessionId)
        {
            Tick = tick;
            ClassInfos = classInfos;
            CacheId = cacheId;
            SessionId = sessionId;
        }

        public long Tick { get; private set; }

        public ClassInfo[] ClassInfos { get; private set; }

        public string CacheId { get; private set; }

        public long SessionId { get; private set; }

        /// <summary>
        /// The changes of one class: its name, the tick of its last change and the keys of the
        /// objects changed since the requested tick.
        /// </summary>
        [Serializable]
        public class ClassInfo
        {
            public ClassInfo(string className, long tick, string[] changedKeys)
            {
                ClassName = className;
                Tick = tick;
                ChangedKeys = changedKeys;
            }

            public string ClassName { get; private set; }

            public long Tick { get; private set; }

            public string[] ChangedKeys { get; private set; }
        }
    }
}
