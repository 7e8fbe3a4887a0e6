using System;
using System.Text;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// String values: the text helpers of the kernel.
    /// </summary>
    public static class UbiString
    {
        [Serializable]
        public class Domain : UbiDomain
        {
        }

        /// <summary>
        /// The characters from begin to the end of the string.
        /// </summary>
        public static string SubString(string s, int begin)
        {
            return s.Substring(begin);
        }

        /// <summary>
        /// The characters from begin up to, but not including, end.
        /// </summary>
        public static string SubString(string s, int begin, int end)
        {
            return s.Substring(begin, end - begin);
        }

        /// <summary>
        /// The string without leading and trailing blanks; null stays null.
        /// </summary>
        public static string Trim(string s)
        {
            return s?.Trim();
        }

        public static bool IsBlankOrEmpty(string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        public static string NullIfEmpty(string s)
        {
            return string.IsNullOrEmpty(s) ? null : s;
        }

        /// <summary>
        /// The string with its first letter in upper case.
        /// </summary>
        public static string Capitalize(string s)
        {
            return string.IsNullOrEmpty(s) ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);
        }

        /// <summary>
        /// The string with its first letter in lower case.
        /// </summary>
        public static string Decapitalize(string s)
        {
            return string.IsNullOrEmpty(s) ? s : char.ToLowerInvariant(s[0]) + s.Substring(1);
        }

        public static string RepeatChar(char c, int count)
        {
            return new string(c, count);
        }

        /// <summary>
        /// The name as an identifier: letters, digits and '_' are kept, any other character
        /// becomes '_', and a leading digit is preceded by '_'.
        /// </summary>
        public static string ToIdentifier(string name)
        {
            StringBuilder sb = new StringBuilder(name.Length + 1);
            if (name.Length > 0 && char.IsDigit(name[0]))
            {
                sb.Append('_');
            }
            foreach (char c in name)
            {
                sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
            }
            return sb.ToString();
        }

        /// <summary>
        /// The strings of the list, in order.
        /// </summary>
        public static string[] Array(UbiArrayList list)
        {
            string[] result = new string[list.Count];
            list.CopyTo(result);
            return result;
        }
    }
}
