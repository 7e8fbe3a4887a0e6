namespace Valdera.Kernel.Meta
{
    public enum UbiDomainKind
    {
        TIME,
        DURATION
    }
}
