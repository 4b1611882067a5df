/*
 * Static helpers that wrap WebUtility URL encoding and decoding, passing null straight back, and
 * turn a string's MD5 digest into text.
 */
using System.IO;
using System.Text;
using System.Net;
using System.Security.Cryptography;

namespace Syteto.SQLTester.Support.Comm
{
    public class Codec
    {
        /// <summary>URLEncode</summary>
        public static string URLEncode(string str)
        {
            if (str != null)
                return WebUtility.UrlEncode(str);
            return null;
        }

        /// <summary>URLDecode</summary>
        public static string URLDecode(string str)
        {
            if (str != null)
                return WebUtility.UrlDecode(str);
            return null;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of str and writes each of the 16 digest bytes as two uppercase
        /// hex digits, giving 32 characters; for example byte 0x0A becomes "0A".
        /// </summary>
        public static string MD5(string str)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] bytes = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
