using System;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Names the domain a class stands for ("Prefix:tag"), its short name and the domain it
    /// derives from, for the designer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class DomainAttribute : Attribute
    {
        public DomainAttribute(string name, string shortName)
        {
            Name = name;
            ShortName = shortName;
        }

        public string Name { get; }

        public string ShortName { get; }

        public string BaseDomain { get; set; }
    }
}
