/*
 * Declares a marker interface for the distributed cache, with no members.
 */
namespace Valdera.Kernel.Meta.AppFabric
{
    public interface ISbfAppFabricSerializationInfo
    {
    }
}
