namespace Valdera.Kernel.Meta
{
    public class UbiMetaStrings : UbiMetaStringsBase
    {
    }
}
