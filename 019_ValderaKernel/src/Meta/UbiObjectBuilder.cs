namespace Valdera.Kernel.Meta
{
    public class UbiObjectBuilder
    {
    }
}
