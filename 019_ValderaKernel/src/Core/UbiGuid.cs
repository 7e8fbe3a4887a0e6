using System;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Guid values.
    /// </summary>
    public static class UbiGuid
    {
        /// <summary>
        /// The domain of guids, not nullable.
        /// </summary>
        public static readonly UbiDomain DefaultDomain = UbiDomain.Guid;

        public static readonly UbiDomain NullableDomain = new UbiGenericDomain<Guid>(UbiDomainKind.GUID, typeof(Guid?), "guid", true);
    }
}
