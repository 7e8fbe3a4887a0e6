using System;
using System.Text;

namespace Valdaza.Kernel.Tools.StringHelpers
{
    /// <summary>
    /// Encodings of the texts the engine puts in pages, URLs and names.
    /// </summary>
    public static class StringEncoder
    {
        /// <summary>Escapes the HTML markup characters (&amp;, &lt;, &gt;, &quot;) of a literal text.</summary>
        public static string Encode(string text)
        {
            if (text == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append("&quot;"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Makes a name usable as an identifier: letters, digits and '_' are kept, any other
        /// character becomes "_x" plus its hexadecimal code plus "_".
        /// </summary>
        public static string EncodeName(string name)
        {
            if (name == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                if (char.IsLetterOrDigit(c) || c == '_')
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append("_x").Append(((int)c).ToString("x")).Append('_');
                }
            }
            return sb.ToString();
        }

        /// <summary>Escapes a value put in a URL parameter (an action name or argument).</summary>
        public static string EncodeUrlParam(string value)
        {
            return value == null ? null : Uri.EscapeDataString(value);
        }

        /// <summary>Reverses EncodeUrlParam.</summary>
        public static string DecodeUrlParam(string value)
        {
            return value == null ? null : Uri.UnescapeDataString(value);
        }
    }
}
