using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A property named by its class (the class's name, or an interface its objects implement)
    /// and its name, resolved in the world when first used: the classes it names may be declared
    /// after the property that refers to it.
    /// </summary>
    [Serializable]
    public sealed class UbiPropertyThunk
    {
        private readonly UbiBaseWorld _world;
        private UbiProperty _property;

        public UbiPropertyThunk(UbiBaseWorld world, string className, string propertyName)
        {
            _world = world;
            ClassName = className;
            PropertyName = propertyName;
        }

        public string ClassName { get; }

        public string PropertyName { get; }

        public UbiProperty Property
        {
            get
            {
                if (_property == null)
                {
                    UbiBaseObject.Factory factory = _world.FindDomainByRemoteName(ClassName) as UbiBaseObject.Factory;
                    _property = factory == null ? null : factory.GetProperty(PropertyName);
                    if (_property == null)
                    {
                        throw new UbiException("No property " + ClassName + "." + PropertyName + " in world " + _world.Name);
                    }
                }
                return _property;
            }
        }
    }
}
