using System;

namespace Valdera.Kernel.Meta
{
    public class SbfContext : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
