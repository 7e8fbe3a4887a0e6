using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
    public abstract class UbiBaseObject : UbiObject
    {
        public enum PositionEnum
        {
            Equal
        }

        public abstract class Factory
        {
        }
    }
}
