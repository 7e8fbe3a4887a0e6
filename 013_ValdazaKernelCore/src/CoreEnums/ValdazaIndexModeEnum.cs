namespace Valdaza.Kernel.Core.CoreEnums
{
    /// <summary>
    /// Which index an action element passes with its action.
    /// </summary>
    public enum ValdazaIndexModeEnum
    {
        /// <summary>The index of the element in the rendering (default).</summary>
        RENDERING_INDEX,
        /// <summary>No index.</summary>
        Off
    }
}
