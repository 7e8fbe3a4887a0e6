namespace Valdera.Kernel.Meta
{
    public abstract class UbiSequenceManagerObject : UbiManagerObject
    {
    }
}
