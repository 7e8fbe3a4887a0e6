namespace Valdera.Kernel.Core
{
    public static class UbiApplicationData
    {
    }
}
