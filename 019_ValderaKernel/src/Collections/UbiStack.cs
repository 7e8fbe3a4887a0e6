using System;
using System.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// A Stack whose SyncRoot is a given lock.
    /// </summary>
    [Serializable]
    public class UbiStack : Stack
    {
        private readonly object _syncRoot;

        public UbiStack() : this(new UbiLock()) { }

        public UbiStack(UbiLock syncRoot)
        {
            _syncRoot = syncRoot;
        }

        public override object SyncRoot
        {
            get { return _syncRoot; }
        }
    }
}
