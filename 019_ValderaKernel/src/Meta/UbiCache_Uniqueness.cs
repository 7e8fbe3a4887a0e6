using Valdera.Kernel.Annotations;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core.Security;
using Valdera.Kernel.Meta.MonitorService;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
    }
}
