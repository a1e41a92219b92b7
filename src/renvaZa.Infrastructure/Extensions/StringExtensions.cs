/*
 * Provides string helpers: an uppercase hex MD5 digest, turning empty or whitespace strings into
 * null, UTF-8 and Base64 encoding, and random alphanumeric strings drawn from the cryptographic
 * random generator.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace renvaZa.Infrastructure
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns 32 uppercase hex characters for the 16-byte MD5 digest of the UTF-8 bytes of
        /// input.
        /// </summary>
        public static string MD5(this string input)
        {
            // Use input string to calculate MD5 hash
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                var inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
                var hashBytes = md5.ComputeHash(inputBytes);

                // Convert the byte array to hexadecimal string
                var sb = new System.Text.StringBuilder();
                for (var i = 0; i < hashBytes.Length; i++)
                {
                    // "X2" pads each byte to two uppercase digits, so byte 10 becomes "0A" and the
                    // length stays fixed.
                    sb.Append(hashBytes[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Only null and "" become null; a string of spaces is returned unchanged.
        /// </summary>
        public static string NullIfEmpty(this string str) => string.IsNullOrEmpty(str) ? null : str;

        /// <summary>
        /// Also maps whitespace-only strings such as "  " to null.
        /// </summary>
        public static string NullIfWhiteSpace(this string s) => string.IsNullOrWhiteSpace(s) ? null : s;

        public static byte[] ToUtf8Bytes(this string str)
        {
            if (str == null) throw new ArgumentNullException(nameof(str));
            return Encoding.UTF8.GetBytes(str);
        }

        public static string ToBase64String(this string str)
        {
            if (str == null) throw new ArgumentNullException(nameof(str));
            // For example, "abc" encodes to the bytes 61 62 63 and then to "YWJj".
            return Convert.ToBase64String(ToUtf8Bytes(str));
        }

        /// <summary>
        /// Each character is picked from 36 uppercase letters and digits; GetInt32(36) returns an
        /// index from 0 to 35. A length of 0 returns an empty string.
        /// </summary>
        public static string RandomString(int length)
        {
            var stringBuilder = new StringBuilder();

            while (stringBuilder.Length != length)
            {
                stringBuilder.Append("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"[RandomNumberGenerator.GetInt32("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".Length)]);
            }

            return stringBuilder.ToString();
        }
    }
}
