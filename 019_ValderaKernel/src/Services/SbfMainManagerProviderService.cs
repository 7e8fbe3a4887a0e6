/*
 * Finds the main manager of a requested type for a context object. It first tries the object's own
 * main manager, when the context is a UbiBaseObject whose OwnMainManager is a T. Otherwise it
 * returns the first T among the main managers that each registered main manager references,
 * searched in registration order. Registering the same main manager twice keeps one entry, and
 * every access to the list happens under a lock on it.
 */
using System.Collections.Generic;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Services
{
    /// <summary>
    /// The provider of main managers of a process: the main managers registered, with the main
    /// managers each of them references. An object belongs to the main manager it was made for.
    /// </summary>
    public sealed class SbfMainManagerProviderService : ISbfMainManagerProviderService
    {
        /// <summary>
        /// Kept in registration order, which decides the match GetMainManager returns when several
        /// are of type T.
        /// </summary>
        private readonly List<SbfBaseMainManager> _mainManagers = new List<SbfBaseMainManager>();

        public T GetMainManager<T>(object context) where T : class
        {
            UbiBaseObject obj = context as UbiBaseObject;
            if (obj != null)
            {
                T own = obj.OwnMainManager as T;
                if (own != null)
                {
                    return own;
                }
            }
            lock (_mainManagers)
            {
                foreach (SbfBaseMainManager registered in _mainManagers)
                {
                    foreach (SbfBaseMainManager mainManager in registered.GetAllReferencedMainManagers())
                    {
                        T result = mainManager as T;
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }
            return null;
        }

        public bool IsRegistered<T>() where T : class
        {
            // A null context skips the own-main-manager step, so only the registered main managers
            // are checked.
            return GetMainManager<T>(null) != null;
        }

        public void RegisterMainManager(SbfBaseMainManager mainManager)
        {
            lock (_mainManagers)
            {
                if (!_mainManagers.Contains(mainManager))
                {
                    _mainManagers.Add(mainManager);
                }
            }
        }

        public void UnRegisterMainManager(SbfBaseMainManager mainManager)
        {
            lock (_mainManagers)
            {
                _mainManagers.Remove(mainManager);
            }
        }
    }
}
