namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Marks the objects whose properties forms bind to.
    /// </summary>
    public interface UbiBindable
    {
    }
}
