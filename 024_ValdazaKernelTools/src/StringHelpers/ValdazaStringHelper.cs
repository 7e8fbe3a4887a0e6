using System;
using System.Text;

namespace Valdaza.Kernel.Tools.StringHelpers
{
    /// <summary>
    /// String helpers of the request protocol.
    /// </summary>
    public static class ValdazaStringHelper
    {
        private static readonly UTF8Encoding _strictUtf8 = new UTF8Encoding(false, true);

        /// <summary>
        /// Decodes a base64 (UTF-8) request value. Values sent in clear (friendly URLs) are not
        /// valid base64 of a readable text and are returned as they are.
        /// </summary>
        public static string Decode64(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Length % 4 != 0)
            {
                return value;
            }
            try
            {
                string text = _strictUtf8.GetString(Convert.FromBase64String(value));
                foreach (char c in text)
                {
                    if (char.IsControl(c) && c != '\t' && c != '\r' && c != '\n')
                    {
                        return value;
                    }
                }
                return text;
            }
            catch (FormatException)
            {
                return value;
            }
            catch (ArgumentException)
            {
                return value;
            }
        }
    }
}
