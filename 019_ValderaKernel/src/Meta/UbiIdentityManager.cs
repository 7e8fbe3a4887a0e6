namespace Valdera.Kernel.Meta
{
    public class UbiIdentityManager
    {
    }
}
