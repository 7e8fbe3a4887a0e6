namespace Valdaza.Kernel.Core.CoreEnums
{
    /// <summary>
    /// Vertical alignment of a render element (members as labelled in ValdazaEnumStringsBase:
    /// VAlignTop, VAlignMiddle...).
    /// </summary>
    public enum ValdazaVAlignEnum
    {
        Top,
        Middle,
        Bottom,
        Baseline,
        Sub,
        Super,
        TextTop,
        TextBottom,
        AbsMiddle,
        Inherit
    }
}
