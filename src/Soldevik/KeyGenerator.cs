using System.Security.Cryptography;

namespace Soldevik
{
    public static class KeyGenerator
    {
        /// <summary>
        /// Takes the first 16 hex characters of the SHA-256. The string is always 16 characters
        /// long, so the PadRight never changes it.
        /// </summary>
        public static string GenerateKeyHash(string value)
        {
            return Crypto.ComputeSha256Hash(value).Substring(0, 16).PadRight(16, '0');
        }

        /// <summary>
        /// Derives a 16-byte key from password with PBKDF2 (SHA-256) and a random salt, so each
        /// call gives a new key; the caller keeps it for as long as it reads what it wrote.
        /// </summary>
        public static byte[] CreateKey(string password)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, 16, 100000, HashAlgorithmName.SHA256))
            {
                return pbkdf2.GetBytes(16);
            }
        }
    }
}
