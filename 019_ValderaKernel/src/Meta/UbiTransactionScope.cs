using System;
using System.Collections.Generic;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A unit of work on a main manager: changes are gathered in the Builder and written by
    /// Commit. While a scope is open its main manager is "involved in a transaction", so its cache
    /// is not invalidated under it. Disposing without Commit drops what was gathered. The objects
    /// created, changed or deleted on a thread go to the innermost scope open on it (Current).
    /// </summary>
    public class UbiTransactionScope : IDisposable
    {
        /// <summary>
        /// Number of open scopes per main manager.
        /// </summary>
        private static readonly Dictionary<UbiMainManager, int> _openScopes = new Dictionary<UbiMainManager, int>();

        /// <summary>
        /// The scopes open on this thread, the innermost last.
        /// </summary>
        [ThreadStatic]
        private static List<UbiTransactionScope> _threadScopes;

        private readonly UbiMainManager _mainManager;
        private bool _disposed;

        /// <summary>
        /// A scope on a main manager seen through the interface of its world's main manager.
        /// </summary>
        public UbiTransactionScope(object mainManager)
            : this((UbiMainManager)mainManager)
        {
        }

        public UbiTransactionScope(UbiMainManager mainManager)
        {
            _mainManager = mainManager;
            Builder = new UbiObjectBuilder(mainManager);
            lock (_openScopes)
            {
                int count;
                _openScopes.TryGetValue(mainManager, out count);
                _openScopes[mainManager] = count + 1;
            }
            if (_threadScopes == null)
            {
                _threadScopes = new List<UbiTransactionScope>();
            }
            _threadScopes.Add(this);
        }

        /// <summary>
        /// The innermost scope open on this thread, or null.
        /// </summary>
        public static UbiTransactionScope Current
        {
            get { return _threadScopes == null || _threadScopes.Count == 0 ? null : _threadScopes[_threadScopes.Count - 1]; }
        }

        public UbiObjectBuilder Builder { get; private set; }

        /// <summary>
        /// Writes the gathered changes; an error is thrown.
        /// </summary>
        public void Commit()
        {
            Commit(new UbiErrorContainer(), true);
        }

        /// <summary>
        /// Writes the gathered changes; errors go to the container, and are thrown when
        /// throwOnError is true.
        /// </summary>
        public void Commit(UbiErrorContainer errors, bool throwOnError)
        {
            Builder.Submit(errors, throwOnError);
        }

        public static bool IsInvolvedInTransaction(UbiMainManager mainManager)
        {
            lock (_openScopes)
            {
                return _openScopes.ContainsKey(mainManager);
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            if (_threadScopes != null)
            {
                _threadScopes.Remove(this);
            }
            lock (_openScopes)
            {
                int count = _openScopes[_mainManager] - 1;
                if (count == 0)
                {
                    _openScopes.Remove(_mainManager);
                }
                else
                {
                    _openScopes[_mainManager] = count;
                }
            }
        }
    }
}
