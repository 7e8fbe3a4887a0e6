using System;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A domain of values of one .NET type, with the base behaviour of UbiDomain.
    /// </summary>
    [Serializable]
    public class UbiGenericDomain<T> : UbiDomain
    {
        protected internal UbiGenericDomain(UbiDomainKind kind, Type type, string name, bool nullable)
            : base(type, nullable)
        {
            Kind = kind;
            Name = name;
        }

        public UbiDomainKind Kind { get; }

        public override string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
