using System;
using System.Collections;

namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// Streams the objects of a query one by one; it holds the open result until disposed.
    /// </summary>
    public abstract class UbiIterator : IEnumerator, IDisposable
    {
        public abstract bool MoveNext();

        public abstract object Current { get; }

        /// <summary>
        /// A stream cannot be read again.
        /// </summary>
        public void Reset()
        {
            throw new NotSupportedException("An iterator cannot be reset");
        }

        public abstract void Dispose();
    }
}
