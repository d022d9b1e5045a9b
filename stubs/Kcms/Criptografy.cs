// Stand-in for the maker's Kcms library, which can't be had: a one-way digest of a password, as hex text.
using System.Security.Cryptography;
using System.Text;

namespace Kcms.Security
{
    public static class Criptografy
    {
        public static string Crypto(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                StringBuilder hex = new StringBuilder();
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    hex.Append(b.ToString("x2"));
                return hex.ToString();
            }
        }
    }
}
