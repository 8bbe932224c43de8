using System.Text;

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
        /// The key is the raw UTF-8 bytes of password. AES accepts it only if that comes to 16, 24
        /// or 32 bytes, for example a 16-character ASCII string.
        /// </summary>
        public static byte[] CreateKey(string password)
        {
            return Encoding.UTF8.GetBytes(password);
        }
    }
}
