/*
 * Computes MD5 digests of strings and renders them as lowercase hex or Base64, reusing one MD5
 * instance per thread.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Sage.EdiPostFront.Core
{
    class MD5Helper
    {
        /// <summary>
        /// A hash object must not serve two threads at once, so each thread gets its own; the field
        /// starts null on every thread, hence the lazy creation in ComputeHash.
        /// </summary>
        [ThreadStatic]
        private static MD5 _md5;

        private static string AsHex(byte[] hash)
        {
            var sb = new StringBuilder(hash.Length * 2);
            const string hexAlphabet = "0123456789abcdef";
            for (var i = 0; i < hash.Length; i++)
            {
                // High nibble first: byte 171 (0xAB) gives 171/16 = 10, 'a', then 171%16 = 11,
                // 'b'.
                sb.Append(hexAlphabet[hash[i] / 16]);
                sb.Append(hexAlphabet[hash[i] % 16]);
            }
            return sb.ToString();
        }

        public static string HexEncode(string s)
        {
            // Encoding.Default is the system code page, unlike the UTF-8 in GetSignature, so
            // non-ASCII text hashes differently in the two methods.
            var bytes = Encoding.Default.GetBytes(s);
            var hash = ComputeHash(bytes);
            var hex = AsHex(hash);
            return hex;
        }

        public static string GetSignature(string s)
        {
            var byteArray = ComputeHash(Encoding.UTF8.GetBytes(s));
            // The 16-byte digest becomes a 24-character Base64 string.
            var signature = Convert.ToBase64String(byteArray);
            return signature;
        }

        public static byte[] ComputeHash(byte[] bytes)
        {
            _md5 = _md5 ?? MD5.Create();
            var hash = _md5.ComputeHash(bytes);
            return hash;
        }
    }
}
