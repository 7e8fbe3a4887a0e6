namespace Valdaza.Kernel.Tags.LayoutV2.Enums
{
    /// <summary>
    /// Z-index of a region, for regions laid over each other (markup attribute "zIndex"): the
    /// higher level is drawn over the lower.
    /// </summary>
    public enum ValdazaRegionZIndexEnum
    {
        zIndex0,
        zIndex1,
        zIndex2
    }
}
