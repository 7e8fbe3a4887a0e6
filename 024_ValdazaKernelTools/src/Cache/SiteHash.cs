using System.Collections;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Tools.Cache
{
    /// <summary>
    /// Cache of linked nodes by site and key. The objects of the master live under the site
    /// "_global" and are seen by every site; a site sees its own object first when it has one for
    /// the key, and the master's ones after it. Nodes added under the same site and key are chained
    /// through NextNode (variants).
    /// </summary>
    public sealed class SiteHash
    {
        /// <summary>Site of the master, seen by every site.</summary>
        public const string GLOBAL_SITE = "_global";

        private readonly UbiLock _lock;
        // site name -> (key -> SiteEntry)
        private readonly Hashtable _sites = new Hashtable();

        public SiteHash(UbiLock lck)
        {
            _lock = lck;
        }

        private static string _siteKey(string siteName)
        {
            return string.IsNullOrEmpty(siteName) ? GLOBAL_SITE : siteName;
        }

        /// <summary>
        /// The entry of the key for the site, or the master's one when the site has none; null when
        /// neither has it.
        /// </summary>
        public SiteEntry GetSiteEntry(string key, string siteName)
        {
            lock (_lock)
            {
                string site = _siteKey(siteName);
                Hashtable entries = (Hashtable)_sites[site];
                SiteEntry entry = entries == null ? null : (SiteEntry)entries[key];
                if (entry == null && site != GLOBAL_SITE)
                {
                    entries = (Hashtable)_sites[GLOBAL_SITE];
                    entry = entries == null ? null : (SiteEntry)entries[key];
                }
                return entry;
            }
        }

        /// <summary>First node of the key for the site (or the master), or null.</summary>
        public object GetObject(string key, string siteName)
        {
            SiteEntry entry = GetSiteEntry(key, siteName);
            return entry == null ? null : entry.firstNode;
        }

        /// <summary>
        /// Adds the node at the end of the site's own part of the chain of the key (a site's chain
        /// goes on with the master's one).
        /// </summary>
        public void AddObject(string key, string siteName, UbiLinkedNode node)
        {
            lock (_lock)
            {
                string site = _siteKey(siteName);
                Hashtable entries = (Hashtable)_sites[site];
                if (entries == null)
                {
                    entries = new Hashtable();
                    _sites[site] = entries;
                }
                SiteEntry entry = (SiteEntry)entries[key];
                if (entry == null)
                {
                    entry = new SiteEntry();
                    entries[key] = entry;
                }
                for (UbiLinkedNode ptr = entry.firstNode; ptr != null; ptr = ptr == entry.lastNode ? null : ptr.NextNode)
                {
                    if (ptr == node)
                    {
                        return;
                    }
                }
                bool newMasterFirst = site == GLOBAL_SITE && entry.firstNode == null;
                node.SetNextNode(site == GLOBAL_SITE ? null : _masterFirst(key));
                if (entry.lastNode == null)
                {
                    entry.firstNode = node;
                }
                else
                {
                    entry.lastNode.SetNextNode(node);
                }
                entry.lastNode = node;
                if (newMasterFirst)
                {
                    _relinkSites(key, node);
                }
            }
        }

        /// <summary>Takes the node out of the site's own part of the chain of the key.</summary>
        public void RemoveObject(string key, string siteName, UbiLinkedNode node)
        {
            lock (_lock)
            {
                string site = _siteKey(siteName);
                Hashtable entries = (Hashtable)_sites[site];
                SiteEntry entry = entries == null ? null : (SiteEntry)entries[key];
                if (entry == null)
                {
                    return;
                }
                UbiLinkedNode previous = null;
                for (UbiLinkedNode ptr = entry.firstNode; ptr != null; ptr = ptr == entry.lastNode ? null : ptr.NextNode)
                {
                    if (ptr == node)
                    {
                        bool wasMasterFirst = site == GLOBAL_SITE && previous == null;
                        if (previous == null)
                        {
                            entry.firstNode = node == entry.lastNode ? null : node.NextNode;
                        }
                        else
                        {
                            previous.SetNextNode(node.NextNode);
                        }
                        if (node == entry.lastNode)
                        {
                            entry.lastNode = previous;
                        }
                        node.SetNextNode(null);
                        if (wasMasterFirst)
                        {
                            _relinkSites(key, entry.firstNode);
                        }
                        break;
                    }
                    previous = ptr;
                }
                if (entry.firstNode == null)
                {
                    entries.Remove(key);
                }
            }
        }

        private UbiLinkedNode _masterFirst(string key)
        {
            Hashtable entries = (Hashtable)_sites[GLOBAL_SITE];
            SiteEntry entry = entries == null ? null : (SiteEntry)entries[key];
            return entry == null ? null : entry.firstNode;
        }

        /// <summary>The sites' chains of the key go on with the master's new first node.</summary>
        private void _relinkSites(string key, UbiLinkedNode masterFirst)
        {
            foreach (DictionaryEntry siteEntries in _sites)
            {
                if ((string)siteEntries.Key == GLOBAL_SITE)
                {
                    continue;
                }
                SiteEntry entry = (SiteEntry)((Hashtable)siteEntries.Value)[key];
                if (entry != null && entry.lastNode != null)
                {
                    entry.lastNode.SetNextNode(masterFirst);
                }
            }
        }

        /// <summary>Empties the cache.</summary>
        public void Clear()
        {
            lock (_lock)
            {
                _sites.Clear();
            }
        }

        /// <summary>Every node of every site.</summary>
        public EntryEnumerator EntryEnumerator
        {
            get { return GetEntryEnumerator(true); }
        }

        /// <summary>Every node of every site; the snapshot is taken under the lock when threadSafe.</summary>
        public EntryEnumerator GetEntryEnumerator(bool threadSafe)
        {
            if (!threadSafe)
            {
                return new EntryEnumerator(_collect(null));
            }
            lock (_lock)
            {
                return new EntryEnumerator(_collect(null));
            }
        }

        /// <summary>Every node the site sees: its own ones and the master's ones.</summary>
        public EntryEnumerator GetEntryEnumerator(string siteName)
        {
            return GetEntryEnumerator(siteName, true);
        }

        /// <summary>Every node the site sees; the snapshot is taken under the lock when threadSafe.</summary>
        public EntryEnumerator GetEntryEnumerator(string siteName, bool threadSafe)
        {
            string site = _siteKey(siteName);
            if (!threadSafe)
            {
                return new EntryEnumerator(_collect(site));
            }
            lock (_lock)
            {
                return new EntryEnumerator(_collect(site));
            }
        }

        private object[] _collect(string site)
        {
            ArrayList nodes = new ArrayList();
            foreach (DictionaryEntry siteEntries in _sites)
            {
                string name = (string)siteEntries.Key;
                if (site != null && name != site && name != GLOBAL_SITE)
                {
                    continue;
                }
                foreach (SiteEntry entry in ((Hashtable)siteEntries.Value).Values)
                {
                    for (UbiLinkedNode ptr = entry.firstNode; ptr != null; ptr = ptr == entry.lastNode ? null : ptr.NextNode)
                    {
                        nodes.Add(ptr);
                    }
                }
            }
            return nodes.ToArray();
        }
    }
}
