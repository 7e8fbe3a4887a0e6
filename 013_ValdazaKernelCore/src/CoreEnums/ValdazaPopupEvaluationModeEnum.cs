namespace Valdaza.Kernel.Core.CoreEnums
{
    /// <summary>
    /// When a popup's parameters are evaluated: while the parent page renders, or when the popup
    /// itself renders.
    /// </summary>
    public enum ValdazaPopupEvaluationModeEnum
    {
        PARENT_RENDERING,
        POPUP_RENDERING
    }
}
