/*
 * Checks the sign-in round trip: the login URL built for a free local port points at the service's
 * login page, and the body that arrives on that port deserializes into non-empty id and refresh
 * tokens.
 */
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Soldevik.Tests
{
    public class LoginTests
    {
        [Fact]
        public void TheTokensThatTheSignInPagePostsReachTheLocalServer()
        {
            Host.NewPresentation();
            var session = new SessionManager();
            int port = Utilities.GetUnusedPort();
            string loginUrl = session.ConstructLoginUrl("LOGIN", port);
            Assert.StartsWith(System.Environment.GetEnvironmentVariable("SOLDEVIK_SERVICE_URL") + "studio/login?type=LOGIN", loginUrl);

            // The browser's part: open the sign-in page.
            var browser = Task.Run(() => new System.Net.Http.HttpClient().GetStringAsync(loginUrl));
            // The page request runs on its own task, started first, while this thread sits in
            // StartListening, whose return value the test treats as the body posted to the port.
            string body = new HttpServer().StartListening($"http://localhost:{port}/");
            // Waiting lets any failure of the page request surface as an exception.
            browser.Wait();

            // Web defaults match camelCase JSON names case-insensitively.
            var tokens = JsonSerializer.Deserialize<Tokens>(body, new JsonSerializerOptions(JsonSerializerDefaults.Web));
            Assert.False(string.IsNullOrEmpty(tokens.IdToken));
            Assert.False(string.IsNullOrEmpty(tokens.RefreshToken));
        }
    }
}
