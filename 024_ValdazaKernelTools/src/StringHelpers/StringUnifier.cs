namespace Valdaza.Kernel.Tools.StringHelpers
{
    /// <summary>
    /// Shares equal strings (attribute values of the tag files) so each text is kept once in memory.
    /// </summary>
    public static class StringUnifier
    {
        /// <summary>The pooled string equal to the given one (null stays null).</summary>
        public static string MakeString(string value)
        {
            return value == null ? null : string.Intern(value);
        }
    }
}
