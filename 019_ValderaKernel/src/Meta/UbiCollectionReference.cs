namespace Valdera.Kernel.Meta
{
    public class UbiCollectionReference
    {
    }
}
