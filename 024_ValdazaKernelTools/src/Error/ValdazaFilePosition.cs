namespace Valdaza.Kernel.Tools.Error
{
    /// <summary>
    /// Position of a tag in its source file, kept on each element for error messages and the
    /// debugger.
    /// </summary>
    public sealed class ValdazaFilePosition
    {
        public ValdazaFilePosition(string source, int lineNumber, int charNumber, string sourcestring)
        {
            Source = source;
            LineNumber = lineNumber;
            CharNumber = charNumber;
            Sourcestring = sourcestring;
        }

        /// <summary>Path of the source file.</summary>
        public string Source { get; }

        /// <summary>Line of the tag (1-based, 0 when unknown).</summary>
        public int LineNumber { get; }

        /// <summary>Column of the tag (1-based, 0 when unknown).</summary>
        public int CharNumber { get; }

        /// <summary>Text of the tag.</summary>
        public string Sourcestring { get; }

        public override string ToString()
        {
            return Source + "(" + LineNumber + "," + CharNumber + ")";
        }
    }
}
