using System.Security.Cryptography;
using System.Text;

namespace Valdera.Kernel.Cryptography
{
    public static class UbiMD5
    {
        /// <summary>
        /// The MD5 hash of the text's UTF-8 bytes, as 32 lowercase hex digits.
        /// </summary>
        public static string HexEncode(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
