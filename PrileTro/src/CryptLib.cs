/*
 * Hashing helper: getHashSha256 gives the SHA-256 of a text (UTF-8) as lowercase hex, cut to the
 * given length.
 */
using System.Security.Cryptography;
using System.Text;

namespace PrileTro
{
    public class CryptLib
    {
        public static string getHashSha256(string text, int length)
        {
            byte[] hash;
            using (SHA256 sha256 = SHA256.Create())
            {
                hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
            StringBuilder hex = new StringBuilder();
            foreach (byte b in hash)
                hex.Append(b.ToString("x2"));
            string result = hex.ToString();
            return length < result.Length ? result.Substring(0, length) : result;
        }
    }
}
