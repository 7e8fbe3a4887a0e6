using System;

namespace Valdera.Kernel.Meta
{
    public class UbiTransactionScope : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
