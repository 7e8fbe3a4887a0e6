using Valdera.Kernel.Remoting;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// The last change of a class, as a node of a cache's circular list of trackers. The list
    /// starts at a head node and runs from the most recently changed class to the least recent,
    /// so readers stop at the first tracker not newer than the tick they know. The list is changed
    /// and read under the cache's memory lock.
    /// </summary>
    public class UbiClassChangeTracker
    {
        private readonly string _className;
        private UbiClassChangeTracker _next;
        private UbiClassChangeTracker _previous;

        /// <summary>
        /// A head node, alone in its list.
        /// </summary>
        public UbiClassChangeTracker()
            : this(null)
        {
        }

        internal UbiClassChangeTracker(string className)
        {
            _className = className;
            _next = this;
            _previous = this;
        }

        public UbiClassChangeTracker Next
        {
            get { return _next; }
        }

        /// <summary>
        /// The commit tick of the last change of the class; 0 before any.
        /// </summary>
        public long Tick { get; private set; }

        /// <summary>
        /// The change of the class when it is newer than startTick, else null. Changes are
        /// tracked per class, so no key is listed: the whole class is to be read again.
        /// </summary>
        public UbiRemotingChangeInfo.ClassInfo GetChangeInfo(long startTick)
        {
            if (Tick <= startTick)
            {
                return null;
            }
            return new UbiRemotingChangeInfo.ClassInfo(_className, Tick, null);
        }

        /// <summary>
        /// Puts the tracker at the end of the head's list, as the least recent change.
        /// </summary>
        internal void AppendTo(UbiClassChangeTracker head)
        {
            Insert(head._previous, head);
        }

        /// <summary>
        /// Records a change at the tick and moves the tracker first after the head.
        /// </summary>
        internal void Changed(UbiClassChangeTracker head, long tick)
        {
            Tick = tick;
            _previous._next = _next;
            _next._previous = _previous;
            Insert(head, head._next);
        }

        private void Insert(UbiClassChangeTracker previous, UbiClassChangeTracker next)
        {
            _previous = previous;
            _next = next;
            previous._next = this;
            next._previous = this;
        }
    }
}
