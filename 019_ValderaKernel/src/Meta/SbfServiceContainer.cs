namespace Valdera.Kernel.Meta
{
    public sealed class SbfServiceContainer
    {
    }
}
