using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Meta.Information
{
    public abstract class UbiInformationManager : UbiManagerObject
    {
    }
}
