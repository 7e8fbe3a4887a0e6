namespace Valdera.Kernel.Meta
{
    public class UbiClassChangeTracker
    {
    }
}
