namespace Valdaza.Kernel.Core.Compiler
{
    /// <summary>
    /// What ProgCompileContext.GetCompletion completes.
    /// </summary>
    public enum ValdazaCompletionModeEnum
    {
        /// <summary>Tag prefixes.</summary>
        TagPrefix,
        /// <summary>Tag names after a prefix.</summary>
        TagSuffix,
        /// <summary>Attributes of a tag.</summary>
        TagAttribute
    }
}
