using Valdera.Kernel.Collections;

namespace Valdaza.Kernel.Tools.Cache
{
    /// <summary>
    /// The objects a SiteHash keeps under one key for one site: the first node of a chain linked
    /// through NextNode (the variants of the key). A site's chain goes on with the master's
    /// chain of the key; the master's chain is ended by null.
    /// </summary>
    public sealed class SiteEntry
    {
        /// <summary>First node of the chain.</summary>
        public UbiLinkedNode firstNode;

        /// <summary>Last node of the site's own part of the chain.</summary>
        public UbiLinkedNode lastNode;
    }
}
