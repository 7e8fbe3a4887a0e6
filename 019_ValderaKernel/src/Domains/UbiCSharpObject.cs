using System;
using System.Collections.Generic;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Domains
{
    /// <summary>
    /// Plain .NET objects used as values (an engine's server, a resource manager...), which are
    /// never stored.
    /// </summary>
    public static class UbiCSharpObject
    {
        private static readonly Dictionary<Type, Domain> _domains = new Dictionary<Type, Domain>();

        /// <summary>
        /// The domain of any object.
        /// </summary>
        public static readonly Domain ObjectDomain = ForType(typeof(object));

        /// <summary>
        /// The one domain of the objects of the type, so that domains compare by reference.
        /// </summary>
        internal static Domain ForType(Type type)
        {
            lock (_domains)
            {
                Domain domain;
                if (!_domains.TryGetValue(type, out domain))
                {
                    domain = new Domain(type);
                    _domains[type] = domain;
                }
                return domain;
            }
        }

        /// <summary>
        /// The objects of one .NET type.
        /// </summary>
        [Serializable]
        public sealed class Domain : UbiGenericDomain<object>
        {
            public Domain(Type type)
                : base(UbiDomainKind.OBJECT, type, type.FullName, true)
            {
            }
        }
    }
}
