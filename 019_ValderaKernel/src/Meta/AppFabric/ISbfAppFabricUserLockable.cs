/*
 * A lockable whose members are exactly those of ISbfAppFabricLockable.
 */
namespace Valdera.Kernel.Meta.AppFabric
{
    public interface ISbfAppFabricUserLockable : ISbfAppFabricLockable
    {
    }
}
