namespace Valdaza.Kernel.Core.CoreEnums
{
    /// <summary>
    /// How a resource is shown in the designer tree.
    /// </summary>
    public enum DesignTimeDisplayModeEnum
    {
        /// <summary>As a hierarchy (default).</summary>
        Hier
    }
}
