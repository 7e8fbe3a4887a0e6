using System;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// Maps as values: their domain tells the domains of the keys and of the values.
    /// </summary>
    public static class UbiMap
    {
        /// <summary>
        /// The domain of the maps from keys of keyDomain to values of valueDomain.
        /// </summary>
        public static Domain MakeDomain(UbiDomain keyDomain, UbiDomain valueDomain, bool nullable)
        {
            return new Domain(keyDomain, valueDomain, nullable);
        }

        /// <summary>
        /// The maps of a key domain and a value domain; they are not stored.
        /// </summary>
        [Serializable]
        public sealed class Domain : UbiDomain
        {
            internal Domain(UbiDomain keyDomain, UbiDomain valueDomain, bool nullable)
                : base(typeof(UbiOrderedMap), nullable)
            {
            }
        }
    }
}
