/*
 * AES file encryption and decryption for voice data, plus random key and IV generation and a hex
 * SHA-256 digest. EncryptVoiceDataFile and DecryptVoiceDataFile need the same key and IV for the
 * bytes to round-trip.
 */
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

[assembly: InternalsVisibleTo("soldevik-power-point-vsto-addin-tst")]
namespace Soldevik
{
    public class Crypto
    {
        /// <summary>
        /// Creates or overwrites the file and writes the bytes through an AES encryptor with the
        /// default mode and padding; rawBytes is read, not changed. Failures are logged and not
        /// rethrown, so the call itself does not tell whether the file was written.
        /// </summary>
        public void EncryptVoiceDataFile(byte[] key, byte[] iv, string filePath, ref byte[] rawBytes)
        {
            try
            {
                using (Aes aes = Aes.Create())
                {
                    ICryptoTransform transform = aes.CreateEncryptor(key, iv);
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
                    using (CryptoStream cryptStream = new CryptoStream(fileStream, transform, CryptoStreamMode.Write))
                    {
                        cryptStream.Write(rawBytes, 0, rawBytes.Length);
                    }
                }
            }
            catch (CryptographicException e)
            {
                Log.Error(e, "Error encrypting voice data file.");
            }
            catch (Exception e)
            {
                Log.Error(e, "Error encrypting voice data file.");
            }
        }

        /// <summary>
        /// Reads and decrypts the whole file into a new array assigned to rawBytes. Unlike
        /// encryption, exceptions such as a missing file or a padding error reach the caller.
        /// </summary>
        public void DecryptVoiceDataFile(byte[] key, byte[] iv, string filePath, ref byte[] rawBytes)
        {
            using (Aes aes = Aes.Create())
            {
                ICryptoTransform transform = aes.CreateDecryptor(key, iv);
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
                using (CryptoStream cryptStream = new CryptoStream(fileStream, transform, CryptoStreamMode.Read))
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    cryptStream.CopyTo(memoryStream);
                    rawBytes = memoryStream.ToArray();
                }
            }
        }

        //method to generate a 32 byte key
        public static byte[] GenerateKey()
        {
            using (Aes aes = Aes.Create())
            {
                aes.GenerateKey();
                byte[] key = aes.Key;
                return key;
            }
        }

        //method to generate a random initialization vector
        public static byte[] GenerateIV()
        {
            // Aes uses a 128-bit block, so the IV is 16 bytes.
            using (Aes aes = Aes.Create())
            {
                aes.GenerateIV();
                byte[] iv = aes.IV;
                return iv;
            }
        }

        public static string ComputeSha256Hash(string plainText)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // ComputeHash - returns byte array  
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(plainText));

                // Convert byte array to a string   
                StringBuilder builder = new StringBuilder();
                // Each byte becomes two lowercase hex characters, so the 32-byte digest gives a
                // 64-character string.
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }

    }
}
