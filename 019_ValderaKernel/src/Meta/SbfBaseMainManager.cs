namespace Valdera.Kernel.Meta
{
    public abstract class SbfBaseMainManager : UbiMainManager
    {
    }
}
