using System;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A business class seen as a domain: the values of its domain are its objects. The kernel's
    /// classes are the factories of UbiBaseObject.
    /// </summary>
    [Serializable]
    public abstract class UbiClass : UbiDomain
    {
        protected UbiClass(Type type, bool nullable)
            : base(type, nullable)
        {
        }

        /// <summary>
        /// Registers a property the class declares; returns its position in the class.
        /// </summary>
        internal abstract int AddProperty(UbiProperty property);
    }
}
