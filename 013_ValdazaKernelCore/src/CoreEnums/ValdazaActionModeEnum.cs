namespace Valdaza.Kernel.Core.CoreEnums
{
    /// <summary>
    /// How an action element triggers its action.
    /// </summary>
    public enum ValdazaActionModeEnum
    {
        /// <summary>Plain action.</summary>
        Default,
        /// <summary>The action toggles its target (menus).</summary>
        Toggle
    }
}
