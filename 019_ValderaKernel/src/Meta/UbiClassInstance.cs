namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// An instance of a class described by a UbiClass, whose properties are read and set through
    /// the class's UbiProperty objects.
    /// </summary>
    public interface UbiClassInstance
    {
    }
}
