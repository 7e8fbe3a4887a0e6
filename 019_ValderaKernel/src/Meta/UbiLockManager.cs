namespace Valdera.Kernel.Meta
{
    public class UbiLockManager
    {
    }
}
