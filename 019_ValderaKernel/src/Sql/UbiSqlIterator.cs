using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Sql
{
    public class UbiSqlIterator : UbiIterator
    {
    }
}
