namespace Valdaza.Kernel.Core.CoreEnums
{
    /// <summary>
    /// Vertical alignment of a render element. The given code names no member.
    /// </summary>
    public enum ValdazaVAlignEnum
    {
    }
}
