/*
 * Exercises the account calls of HttpClient against the service that Service reaches. The
 * plugin-version call is made with no token. A token from Service.IdToken then reads user state,
 * workspaces, voices and a voice's sample audio. An unknown refresh token is refused.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xunit;

namespace Soldevik.Tests
{
    public class AccountTests
    {
        [Fact]
        public void PluginVersionNeedsNoSignIn()
        {
            var response = HttpClient.GetPluginVersion().Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // Service.Read deserializes with web defaults, so the JSON names are matched to
            // properties case-insensitively.
            Assert.Equal("1.0.0.0", Service.Read<AppVersionDetails>(response).MinVersionRequired);
        }

        [Fact]
        public void UserWorkspacesVoicesAndASampleAreLoaded()
        {
            var token = Service.IdToken();
            Assert.Equal("usr-ada", Service.Read<SimpleUserResponse>(HttpClient.GetUserState(token).Result).UserId);

            var workspaces = Service.Read<List<WorkspaceDetails>>(HttpClient.GetListOfWorkspacesAsync(token).Result);
            Assert.Contains(workspaces, w => w.WorkspaceId == "ws-pro" && w.PricingPlanDisplayName == "Pro Monthly");

            var voices = Service.Read<SimpleUserVoiceResponse>(HttpClient.GetUserVoicesAsync(token, "ws-pro").Result);
            // All voice groups are flattened first; Single fails the test if v-emma is missing or
            // appears more than once.
            var emma = voices.VoiceGroups.SelectMany(g => g.Voices).Single(v => v.VoiceId == "v-emma");
            Assert.Contains("Cheerful", emma.VoiceStyles);

            var sample = HttpClient.GetSampleAudioDataAsync(emma.Avatar).Result;
            Assert.Equal(HttpStatusCode.OK, sample.StatusCode);
            // Only the first byte of the sample body is checked, not its length or the rest.
            Assert.Equal((byte)'R', sample.RawBytes[0]);
            // An avatar value that no voice has gives a 404 status rather than an empty body.
            Assert.Equal(HttpStatusCode.NotFound, HttpClient.GetSampleAudioDataAsync("nobody").Result.StatusCode);
        }

        [Fact]
        public void ARefreshTokenIsAcceptedOnlyWhenKnown()
        {
            Assert.False(string.IsNullOrEmpty(Service.IdToken()));
            string content = null;
            // RefreshIdToken returns the status and fills content through ref; on a refused token
            // content stays null.
            Assert.Equal(HttpStatusCode.BadRequest, HttpClient.RefreshIdToken("forged", ref content));
            Assert.Null(content);
        }
    }
}
