namespace Valdera.Kernel.Meta
{
    public class UbiIndexMap
    {
    }
}
