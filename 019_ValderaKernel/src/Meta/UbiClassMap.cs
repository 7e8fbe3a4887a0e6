namespace Valdera.Kernel.Meta
{
    public class UbiClassMap
    {
    }
}
