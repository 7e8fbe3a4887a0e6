/*
 * Exposes the cache's identity manager; the property is get-only, so only the constructor, which
 * creates it, can assign it.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Diagnostics.MonitorService;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        public UbiIdentityManager IdentityManager { get; }
    }
}
