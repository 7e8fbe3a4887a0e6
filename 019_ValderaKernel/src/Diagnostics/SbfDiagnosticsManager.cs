using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Diagnostics
{
    public abstract class SbfDiagnosticsManager : UbiManagerObject
    {
    }
}
