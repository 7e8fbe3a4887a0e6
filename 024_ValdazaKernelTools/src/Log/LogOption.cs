namespace Valdaza.Kernel.Tools.Log
{
    /// <summary>
    /// Output form of a LogHelper.
    /// </summary>
    public enum LogOption
    {
        /// <summary>Plain text.</summary>
        OPTION_NONE,
        /// <summary>Text to be put in an HTML page: markup characters are escaped.</summary>
        OPTION_HTML
    }
}
