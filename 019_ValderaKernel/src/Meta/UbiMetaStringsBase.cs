namespace Valdera.Kernel.Meta
{
    public class UbiMetaStringsBase
    {
    }
}
