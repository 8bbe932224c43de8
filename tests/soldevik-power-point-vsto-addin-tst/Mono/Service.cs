/*
 * IdToken trades a fixed refresh token through RefreshIdToken and returns the id_token field of
 * the reply. Json and Read share one web-defaults options object, so request bodies are written in
 * camelCase and replies are matched case-insensitively. NewProject creates a project and asserts
 * the HTTP status.
 */
using System.Net;
using System.Text.Json;
using Xunit;

namespace Soldevik.Tests
{
    /// <summary>
    /// Reaches the service stand-in the test command started (SOLDEVIK_SERVICE_URL).
    /// </summary>
    internal static class Service
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        public static string IdToken()
        {
            string content = null;
            Assert.Equal(HttpStatusCode.OK, HttpClient.RefreshIdToken("seed-refresh-token", ref content));
            return JsonDocument.Parse(content).RootElement.GetProperty("id_token").GetString();
        }

        public static string Json(object value) => JsonSerializer.Serialize(value, Options);

        public static T Read<T>(HttpResponse response) => JsonSerializer.Deserialize<T>(response.Content, Options);

        public static ProjectV2 NewProject(string token, string workspaceId = "ws-pro", string file = "Deck.pptx")
        {
            // The project id "New project" asks for a new project rather than reading one; its
            // name then comes from the file name.
            var response = HttpClient.GetProjectDetailsAsync(token, "New project", workspaceId, file).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return Read<ProjectV2>(response);
        }
    }
}
