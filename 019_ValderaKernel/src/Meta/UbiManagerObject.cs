namespace Valdera.Kernel.Meta
{
    public abstract class UbiManagerObject : UbiBaseObject, UbiManager
    {
    }
}
