using System;

namespace Valdera.Kernel.Sql
{
    public sealed class UbiSqlResultSet : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
