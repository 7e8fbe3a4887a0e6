using System;

namespace Valdera.Kernel.Sql
{
    [Serializable]
    public class SbfSqlConnectionInfo
    {
    }
}
