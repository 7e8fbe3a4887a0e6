namespace Valdera.Kernel.Meta
{
    public class UbiIndex
    {
    }
}
