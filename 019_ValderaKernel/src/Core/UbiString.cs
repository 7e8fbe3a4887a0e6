using System;
using System.Data;
using System.Text;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// String values: the text helpers of the kernel.
    /// </summary>
    public static class UbiString
    {
        /// <summary>
        /// The domain of strings of any length.
        /// </summary>
        public static readonly Domain DefaultDomain = (Domain)UbiDomain.String;

        /// <summary>
        /// Strings of a maximum length, with their comparison and allowed characters.
        /// </summary>
        [Serializable]
        public class Domain : UbiGenericDomain<string>
        {
            /// <summary>
            /// How values compare in memory: Ci ignores case, the others compare characters.
            /// </summary>
            public enum CmpEnum
            {
                eq,
                CS,
                Ci,
                TerminalSensitive
            }

            public enum CharConstraintEnum
            {
                None,
                Basic
            }

            private readonly int _maxLength;

            internal Domain(UbiDomainKind kind, int maxLength, CmpEnum cmp, CharConstraintEnum charConstraint, bool unicode, bool nullable)
                : base(kind, typeof(string), "string(" + maxLength + ")", nullable)
            {
                _maxLength = maxLength;
                Cmp = cmp;
                CharConstraint = charConstraint;
                IsUnicode = unicode;
            }

            /// <summary>
            /// Not nullable, non-unicode strings of maxLength characters, compared as written.
            /// </summary>
            public static Domain Make(int maxLength)
            {
                return Make(maxLength, CmpEnum.eq, CharConstraintEnum.None);
            }

            /// <summary>
            /// Non-unicode strings of maxLength characters, compared as written, null allowed when
            /// nullable.
            /// </summary>
            public static Domain Make(int maxLength, bool nullable)
            {
                return Make(maxLength, CmpEnum.eq, CharConstraintEnum.None, false, nullable);
            }

            public static Domain Make(int maxLength, CmpEnum cmp, CharConstraintEnum charConstraint)
            {
                return Make(maxLength, cmp, charConstraint, false, false);
            }

            public static Domain Make(int maxLength, CmpEnum cmp, CharConstraintEnum charConstraint, bool unicode, bool nullable)
            {
                return new Domain(UbiDomainKind.STRING, maxLength, cmp, charConstraint, unicode, nullable);
            }

            public CmpEnum Cmp { get; }

            /// <summary>
            /// A new empty list of strings.
            /// </summary>
            public UbiList<string> NewCollection()
            {
                return new UbiList<string>();
            }

            public CharConstraintEnum CharConstraint { get; }

            /// <summary>
            /// True when the column holds unicode characters (NVARCHAR).
            /// </summary>
            public bool IsUnicode { get; }

            public override int StorageSize
            {
                get { return _maxLength; }
            }

            /// <summary>
            /// The value as text; a text longer than the domain's length is refused.
            /// </summary>
            public override object ConvertValue(object val)
            {
                string s = (string)base.ConvertValue(val);
                if (s != null && _maxLength >= 0 && s.Length > _maxLength)
                {
                    throw new UbiException("The text '" + s + "' is longer than the " + _maxLength + " characters allowed");
                }
                return s;
            }

            public override int CompareValues(object val1, object val2)
            {
                if (val1 == null || val2 == null)
                    return base.CompareValues(val1, val2);
                return string.Compare((string)val1, (string)val2, Cmp == CmpEnum.Ci ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            }

            public override string GetSqlTypeString(SbfSqlDialect dialect)
            {
                if (_maxLength < 0)
                    return dialect.TextTypeString;
                return IsUnicode ? dialect.GetUnicodeStringTypeString(_maxLength) : dialect.GetStringTypeString(_maxLength);
            }

            public override void FillDbParameter(SbfSqlDialect dialect, IDbDataParameter parameter)
            {
                dialect.FillStringParameter(parameter, this);
            }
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
        /// The text with its arguments in place of {0}, {1}... (current culture).
        /// </summary>
        public static string Format(string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// The string without trailing blanks; null stays null.
        /// </summary>
        public static string TailTrim(string s)
        {
            return s?.TrimEnd();
        }

        /// <summary>
        /// The string cut to at most maxLength characters, "..." marking the cut; null stays null.
        /// </summary>
        public static string GlobalSample(string s, int maxLength)
        {
            return s == null || s.Length <= maxLength ? s : s.Substring(0, maxLength) + "...";
        }

        /// <summary>
        /// The text with each line end (\r\n, \r or \n) written as newline.
        /// </summary>
        public static string ConvertNewlines(string s, string newline)
        {
            return s?.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", newline);
        }

        /// <summary>
        /// The string with every occurrence of oldValue replaced; null stays null.
        /// </summary>
        public static string Replace(string s, string oldValue, string newValue)
        {
            return s?.Replace(oldValue, newValue);
        }

        /// <summary>
        /// The text as an identifier, which Demangle turns back into the text: letters and digits
        /// are kept, '_' is doubled, any other character is written "_" and its four hex digits.
        /// </summary>
        public static string Mangle(string s)
        {
            if (s == null)
            {
                return null;
            }
            StringBuilder text = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (c == '_')
                {
                    text.Append("__");
                }
                else if (char.IsLetterOrDigit(c) && c < 128)
                {
                    text.Append(c);
                }
                else
                {
                    text.Append('_').Append(((int)c).ToString("x4"));
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// The text a Mangle identifier stands for.
        /// </summary>
        public static string Demangle(string s)
        {
            if (s == null)
            {
                return null;
            }
            StringBuilder text = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '_')
                {
                    text.Append(s[i]);
                }
                else if (i + 1 < s.Length && s[i + 1] == '_')
                {
                    text.Append('_');
                    i++;
                }
                else
                {
                    text.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16));
                    i += 4;
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// The string encoded for a URL (UTF-8, %XX).
        /// </summary>
        public static string UrlEncode(string s)
        {
            return System.Web.HttpUtility.UrlEncode(s);
        }

        /// <summary>
        /// The one shared instance of the string's text, so that equal strings are kept once.
        /// </summary>
        public static string Make(string s)
        {
            return s == null ? null : string.Intern(s);
        }

        /// <summary>
        /// The string as a literal of a condition ("Code = 'X'"), its backslashes and quotes
        /// escaped; null gives the null literal.
        /// </summary>
        public static string Quote(string s)
        {
            return s == null ? "null" : "'" + s.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
        }

        /// <summary>
        /// The string as a JavaScript literal between single quotes (double quotes when
        /// doubleQuotes), its quotes, backslashes and line ends escaped; null gives null.
        /// </summary>
        public static string JsQuote(string s, bool doubleQuotes)
        {
            if (s == null)
            {
                return "null";
            }
            char quote = doubleQuotes ? '"' : '\'';
            StringBuilder sb = new StringBuilder(s.Length + 2).Append(quote);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c == quote)
                        {
                            sb.Append('\\');
                        }
                        sb.Append(c);
                        break;
                }
            }
            return sb.Append(quote).ToString();
        }

        /// <summary>
        /// True for an address of the form name@domain.tld, without blanks.
        /// </summary>
        public static bool IsValidEmail(string s)
        {
            return s != null && System.Text.RegularExpressions.Regex.IsMatch(s, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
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

        /// <summary>
        /// True when the text is not empty and holds decimal digits only.
        /// </summary>
        public static bool IsDigitsOnly(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }
            foreach (char c in s)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when the key of a French bank account (RIB) matches its bank, branch and account
        /// numbers: key = 97 - ((89 bank + 15 branch + 3 account) mod 97), the letters of the
        /// account counting as digits (A, J: 1; B, K, S: 2... I, R, Z: 9).
        /// </summary>
        public static bool VerifyFrenchRIB(string banque, string guichet, string compte, string cle)
        {
            StringBuilder digits = new StringBuilder();
            foreach (char c in compte.ToUpperInvariant())
            {
                if (c >= '0' && c <= '9')
                {
                    digits.Append(c);
                }
                else if (c >= 'A' && c <= 'Z')
                {
                    digits.Append("12345678912345678923456789"[c - 'A']);
                }
                else
                {
                    return false;
                }
            }
            if (!IsDigitsOnly(banque) || !IsDigitsOnly(guichet) || !IsDigitsOnly(cle) || digits.Length == 0)
            {
                return false;
            }
            decimal rest = (89 * decimal.Parse(banque) + 15 * decimal.Parse(guichet) + 3 * decimal.Parse(digits.ToString())) % 97;
            return 97 - rest == decimal.Parse(cle);
        }
    }
}
