namespace Valdera.Kernel.Meta
{
    public abstract class UbiMainManager : UbiBaseObject
    {
    }
}
