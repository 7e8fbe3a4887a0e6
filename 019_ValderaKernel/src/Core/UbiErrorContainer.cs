namespace Valdera.Kernel.Core
{
    public class UbiErrorContainer
    {
    }
}
