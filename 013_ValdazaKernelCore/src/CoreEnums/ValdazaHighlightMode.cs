namespace Valdaza.Kernel.Core.CoreEnums
{
    /// <summary>
    /// Whether a render element is highlighted.
    /// </summary>
    public enum ValdazaHighlightMode
    {
        On
    }
}
