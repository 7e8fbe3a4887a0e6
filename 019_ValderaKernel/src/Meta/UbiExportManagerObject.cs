namespace Valdera.Kernel.Meta
{
    public abstract class UbiExportManagerObject : UbiManagerObject
    {
    }
}
