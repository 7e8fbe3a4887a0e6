namespace Valdaza.Kernel.Tags.LayoutV2.Enums
{
    /// <summary>
    /// Where a region stands in its layout (markup attribute "align").
    /// </summary>
    public enum ValdazaRegionAlignEnum
    {
        align,
        left,
        top,
        right,
        bottom
    }
}
