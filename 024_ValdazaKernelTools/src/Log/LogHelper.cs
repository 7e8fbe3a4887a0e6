using System.Text;

namespace Valdaza.Kernel.Tools.Log
{
    /// <summary>
    /// Builds an indented text dump (caches, files, resources) line by line.
    /// </summary>
    public sealed class LogHelper
    {
        private const int DEFAULT_INDENT_SIZE = 4;

        private readonly StringBuilder _buffer = new StringBuilder();
        private readonly int _indentSize;
        private readonly bool _html;
        private int _indent;
        private bool _lineStart = true;

        /// <summary>Plain text, indented by indentSize spaces per level.</summary>
        public LogHelper(int indentSize)
        {
            _indentSize = indentSize;
        }

        /// <summary>Text in the given form, indented by 4 spaces per level.</summary>
        public LogHelper(LogOption option)
        {
            _indentSize = DEFAULT_INDENT_SIZE;
            _html = option == LogOption.OPTION_HTML;
        }

        public void IncIndent()
        {
            _indent++;
        }

        public void DecIndent()
        {
            if (_indent > 0)
            {
                _indent--;
            }
        }

        /// <summary>Appends the text.</summary>
        public void Append(string text)
        {
            if (text == null)
            {
                text = "";
            }
            foreach (char c in text)
            {
                if (c == '\n')
                {
                    NewLine();
                    continue;
                }
                if (_lineStart)
                {
                    _buffer.Append(' ', _indent * _indentSize);
                    _lineStart = false;
                }
                if (_html && c == '<')
                {
                    _buffer.Append("&lt;");
                }
                else if (_html && c == '>')
                {
                    _buffer.Append("&gt;");
                }
                else if (_html && c == '&')
                {
                    _buffer.Append("&amp;");
                }
                else if (c != '\r')
                {
                    _buffer.Append(c);
                }
            }
        }

        /// <summary>Appends the text padded with spaces to width characters (a column).</summary>
        public void Append(int width, string text)
        {
            text = text ?? "";
            Append(text.Length < width ? text.PadRight(width) : text);
        }

        /// <summary>Appends the text and ends the line.</summary>
        public void AppendLn(string text)
        {
            Append(text);
            NewLine();
        }

        /// <summary>Ends the line.</summary>
        public void NewLine()
        {
            _buffer.Append('\n');
            _lineStart = true;
        }

        public override string ToString()
        {
            return _buffer.ToString();
        }
    }
}
