namespace Valdaza.Kernel.Core.CoreEnums
{
    /// <summary>
    /// How an include renders its page: STANDARD inline in the current page, MAIN as the main
    /// resource of the rendering.
    /// </summary>
    public enum ValdazaIncludeModeEnum
    {
        STANDARD,
        MAIN
    }
}
