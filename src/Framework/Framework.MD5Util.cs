/*
 * Computes MD5 digests of strings as lowercase hex, using one shared static MD5 instance for every
 * call.
 */
using System.Text;
using System.Security.Cryptography;

namespace Framework
{
    public class MD5Util
    {
        static MD5 md5 = MD5.Create();

        public static string Hash(string sourceString)
        {
            // Encodes the string as UTF-8 before hashing.
            return Hash(Encoding.UTF8, sourceString);
        }

        public static string Hash(Encoding encode, string sourceString)
        {
            byte[] sourceBytes = encode.GetBytes(sourceString);
            byte[] hashBytes = md5.ComputeHash(sourceBytes);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // "x2" writes two lowercase hex digits per byte, for example 10 becomes "0a", so
                // the 16-byte digest gives 32 characters.
                sb.Append(hashBytes[i].ToString("x2"));
            }

            return sb.ToString();
        }
    }
}
