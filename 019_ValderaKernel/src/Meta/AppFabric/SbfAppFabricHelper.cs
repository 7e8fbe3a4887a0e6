namespace Valdera.Kernel.Meta.AppFabric
{
    public static class SbfAppFabricHelper
    {
    }
}
