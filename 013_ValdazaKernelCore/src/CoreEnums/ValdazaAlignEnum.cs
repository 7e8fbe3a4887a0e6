namespace Valdaza.Kernel.Core.CoreEnums
{
    /// <summary>
    /// Horizontal alignment of a render element (members as labelled in ValdazaEnumStringsBase:
    /// AlignAny, AlignCenter...).
    /// </summary>
    public enum ValdazaAlignEnum
    {
        Any,
        Left,
        Center,
        Right,
        Justify
    }
}
