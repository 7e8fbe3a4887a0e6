using System.Threading;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// A named monitor object. Code locks on the UbiLock itself (or its SyncRoot); its Parent is
    /// the object it protects.
    /// </summary>
    public sealed class UbiLock
    {
        private readonly object _parent;
        private readonly string _name;

        public UbiLock() : this(null, null) { }

        public UbiLock(string name) : this(null, name) { }

        public UbiLock(object parent, string name)
        {
            _parent = parent;
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public object Parent
        {
            get { return _parent; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        /// <summary>
        /// The level of the lock in the lock hierarchy; 0 when it takes no part in level checks.
        /// </summary>
        public int LockLevel { get; set; }

        /// <summary>
        /// True when the current thread holds the monitor.
        /// </summary>
        public bool IsAcquired
        {
            get { return Monitor.IsEntered(this); }
        }

        /// <summary>
        /// The handle of the distributed lock held for the object, if any.
        /// </summary>
        public object DistributedLockHandle { get; set; }

        public override string ToString()
        {
            return _name ?? base.ToString();
        }
    }
}
