/*
 * The object kinds for which ISbfAppFabricDriver.GetRegionName gives a cache region.
 */
namespace Valdera.Kernel.Meta.AppFabric
{
    public enum SbfAppFabricObjectTypeEnum
    {
        Cache,
        UserLocks
    }
}
