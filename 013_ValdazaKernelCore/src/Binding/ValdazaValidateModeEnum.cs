namespace Valdaza.Kernel.Core.Binding
{
    /// <summary>
    /// How a form shows its validation errors on the client.
    /// </summary>
    public enum ValdazaValidateModeEnum
    {
        /// <summary>Not set by the form.</summary>
        Undefined,
        /// <summary>No client validation.</summary>
        None,
        /// <summary>Message written next to the field.</summary>
        Inline,
        /// <summary>Tooltip shown automatically.</summary>
        TooltipAuto,
        /// <summary>Tooltip shown on demand.</summary>
        TooltipManu,
        /// <summary>Tooltip always shown.</summary>
        TooltipForce,
        /// <summary>Message box.</summary>
        MessageBox,
        /// <summary>Checked when the field loses the focus.</summary>
        Blur
    }
}
