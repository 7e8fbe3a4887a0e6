namespace Valdera.Kernel.Meta
{
    public class UbiProperty
    {
    }
}
