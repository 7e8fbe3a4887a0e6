namespace Valdaza.Kernel.Core.CoreEnums
{
    /// <summary>
    /// Horizontal alignment of a render element. The given code names no member.
    /// </summary>
    public enum ValdazaAlignEnum
    {
    }
}
