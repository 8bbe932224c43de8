/*
 * Keeps the signed-in user's id and refresh tokens in a JSON file under local app data. Store
 * encrypts each token with Windows DPAPI for the current user plus a fixed entropy string,
 * base64-encodes it, and writes both under two fixed property names, overwriting the file.
 * Retrieve reads the file back, and on any missing file, missing value, parse error or decryption
 * error it returns a CacheData without tokens instead of throwing. DeleteCache overwrites the file
 * by storing a fresh CacheData.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Soldevik
{
    class LocalCache
    {
        private readonly string CacheFilePath;
        /// <summary>
        /// Property names in the JSON file; Store and Retrieve must use the same ones or the stored
        /// tokens are not found.
        /// </summary>
        private readonly string ID_TOKEN = "aWRfdG9rZW4=";
        private readonly string REFRESH_TOKEN = "cmVmcmVzaF90b2tlbg==";
        /// <summary>
        /// DPAPI optional entropy: Unprotect has to pass the same value as Protect. Changing it
        /// makes existing caches fail to decrypt, and Retrieve then returns empty tokens.
        /// </summary>
        private readonly string RANDOM_STRING = "2F5BE834001D2DAB9FBE589A8489918D";

        public LocalCache()
        {
            Globals.LOG_FUNCTION("LocalCache");
            // A plain concatenation, so the folder string needs a trailing separator for
            // Cache.json to land inside it.
            this.CacheFilePath = $"{WindowsUtility.GetLocalAppDataPath()}Cache.json";
        }

        public void Store(CacheData data)
        {
            Globals.LOG_FUNCTION("Store");
            string idToken = string.Empty;
            string refreshToken = string.Empty;

            // If the second Protect throws, idToken is already encrypted while refreshToken stays
            // empty. Retrieve then treats that file as having no tokens at all.
            try
            {
                idToken = Protect(data.IdToken, RANDOM_STRING);
                refreshToken = Protect(data.RefreshToken, RANDOM_STRING);
            }
            catch (CryptographicException e)
            {
                Log.Error(e.ToString());
            }

            JObject encryptedData = new JObject(
            new JProperty(ID_TOKEN, idToken),
            new JProperty(REFRESH_TOKEN, refreshToken));

            // Overwrites the whole file. File I/O errors are not caught and reach the caller.
            File.WriteAllText(this.CacheFilePath, encryptedData.ToString());
        }

        public CacheData Retrieve()
        {
            Globals.LOG_FUNCTION("Retrieve");
            CacheData retrievedData = new CacheData();

            if (File.Exists(this.CacheFilePath))
            {
                try
                {
                    var encryptedData = JObject.Parse(File.ReadAllText(this.CacheFilePath));
                    // A missing property makes the indexer return null and ToString throw. The
                    // general catch below handles that and returns empty data.
                    var encryptedIdToken = encryptedData[ID_TOKEN].ToString();
                    var encryptedRefreshToken = encryptedData[REFRESH_TOKEN].ToString();

                    // If either token is empty, neither is returned.
                    if ((string.IsNullOrEmpty(encryptedIdToken) || string.IsNullOrEmpty(encryptedRefreshToken)))
                    {
                        Log.Warning("Cache does not contain id token or refresh token");
                        return retrievedData;
                    }

                    try
                    {
                        retrievedData.IdToken = Unprotect(encryptedIdToken, RANDOM_STRING);
                        retrievedData.RefreshToken = Unprotect(encryptedRefreshToken, RANDOM_STRING);
                    }
                    catch (CryptographicException e)
                    {
                        Log.Warning(e.ToString());
                        retrievedData.IdToken = "";
                        retrievedData.RefreshToken = "";
                    }
                }
                catch (JsonReaderException e)
                {
                    Log.Error(e.ToString());
                }
                // General exception
                catch (Exception e)
                {
                    Log.Error(e.ToString());
                }
            }
            else
            {
                Log.Warning("Cache does not exist");
            }

            return retrievedData;
        }


        /// <summary>
        /// Sets empty cached data in the JSON file. Should be used with cached data instance on logout.
        /// </summary>
        public void DeleteCache()
        {
            Globals.LOG_FUNCTION("DeleteCache");

            // Store is called with an unfilled CacheData, so whatever it holds by default is
            // encrypted and written over the previous tokens.
            CacheData data = new CacheData();
            Store(data);
        }

        /// <summary>
        /// Encrypts a string using the Data Protection API (Windows only)
        /// </summary>
        /// <returns>base64 encoded encrypted string</returns>
        public static String Protect(string stringToEncrypt, string optionalEntropy)
        {
            // The CurrentUser scope means only the same Windows user account can decrypt the
            // result. Each call gives a different base64 string for the same input.
            return Convert.ToBase64String(
            ProtectedData.Protect(
            Encoding.UTF8.GetBytes(stringToEncrypt),
            Encoding.UTF8.GetBytes(optionalEntropy),
            DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Decrypts a string using the Data Protection API (Windows only)
        /// </summary>
        public static String Unprotect(string encryptedString, string optionalEntropy)
        {
            return Encoding.UTF8.GetString(
            ProtectedData.Unprotect(
            Convert.FromBase64String(encryptedString),
            Encoding.UTF8.GetBytes(optionalEntropy),
            DataProtectionScope.CurrentUser));
        }
    }
}
