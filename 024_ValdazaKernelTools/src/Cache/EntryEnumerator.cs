using System;
using System.Collections;

namespace Valdaza.Kernel.Tools.Cache
{
    /// <summary>
    /// Enumerates every node of a SiteHash (each variant of each entry), over a snapshot taken
    /// when it is created, so the hash can change while it is walked.
    /// </summary>
    public sealed class EntryEnumerator : IEnumerator
    {
        private readonly object[] _nodes;
        private int _index = -1;

        public EntryEnumerator(object[] nodes)
        {
            _nodes = nodes;
        }

        public bool MoveNext()
        {
            if (_index < _nodes.Length)
            {
                _index++;
            }
            return _index < _nodes.Length;
        }

        public object Current
        {
            get
            {
                if (_index < 0 || _index >= _nodes.Length)
                {
                    throw new InvalidOperationException("The enumerator is not on a node.");
                }
                return _nodes[_index];
            }
        }

        public void Reset()
        {
            _index = -1;
        }
    }
}
