/*
 * Holds an ID token and a refresh token as a plain property bag; the parameterless constructor
 * starts both as empty strings rather than null.
 */
using System.Text.Json.Serialization;

namespace Soldevik
{
    internal class CacheData
    {
        public CacheData()
        {
            IdToken = "";
            RefreshToken = "";
        }

        public CacheData(string idToken, string refreshToken)
        {
            IdToken = idToken;
            RefreshToken = refreshToken;
        }
        public string IdToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
