namespace Valdera.Kernel.Meta
{
    public class UbiBaseWorld
    {
    }
}
