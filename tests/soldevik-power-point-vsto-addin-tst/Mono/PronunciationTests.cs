/*
 * Exercises the pronunciation calls of HttpClient. A checked pronunciation returns a URL whose
 * audio is fetched, and an unknown voice gives VOICE_NOT_FOUND in the body. Pronunciations synced
 * to a workspace appear in suggestions beside a dictionary entry, and in the library grouped by
 * language. Pronunciations saved in bulk for a project come back in that project's read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Xunit;

namespace Soldevik.Tests
{
    public class PronunciationTests
    {
        [Fact]
        public void ACheckedPronunciationComesWithItsAudio()
        {
            var token = Service.IdToken();
            var id = Service.NewProject(token).ProjectId;
            var body = Service.Json(new Pronunciation { Word = "Soldevik", Alternate = "sol-de-vik", SayAs = true, Style = "" });

            var check = Service.Read<CheckPronunciationResponse>(HttpClient.GetCheckPronunciationAsync(token, id, "v-emma", body, CancellationToken.None).Result);
            Assert.Equal(ResponseCode.SUCCESS, check.ResponseCode);
            var audio = HttpClient.GetAudioDataAsync(check.Url, CancellationToken.None).Result;
            // Worked: 10 / 15.0 * 8000 is 5333.33, the cast gives 5333, times 2 is 10666, plus 44
            // is an expected 10710 bytes.
            Assert.Equal(44 + (int)(10 / 15.0 * 8000) * 2, audio.RawBytes.Length);

            var unknown = Service.Read<CheckPronunciationResponse>(HttpClient.GetCheckPronunciationAsync(token, id, "v-none", body, CancellationToken.None).Result);
            // The same body sent with voice v-none still deserializes, and the failure shows only
            // in ResponseCode.
            Assert.Equal(ResponseCode.VOICE_NOT_FOUND, unknown.ResponseCode);
        }

        [Fact]
        public void SyncedPronunciationsAreSuggestedBesideTheDictionary()
        {
            var token = Service.IdToken();
            var mine = new List<Pronunciation> { new Pronunciation { Word = "Soldevik", Alternate = "sol-de-vik", SayAs = true, VoiceId = "v-lea" } };
            Assert.Equal(HttpStatusCode.OK, HttpClient.SyncPronunciationAsync(token, "ws-pro", Service.Json(mine)).Result.StatusCode);

            var suggestion = Service.Read<PronunciationSuggestion>(HttpClient.GetPronunciationSuggestions(token, "ws-pro", "v-emma", "soldevik").Result);
            // The lower-case query "soldevik" matches the synced "Soldevik", and an entry synced
            // with VoiceId v-lea is still suggested when asking for v-emma.
            Assert.Equal("sol-de-vik", suggestion.PersonalList.Single().Alt);
            Assert.Equal("sol-deh-vik", suggestion.Dictionary.Single().Alt);
            // Another word gives an empty personal list, not null.
            Assert.Empty(Service.Read<PronunciationSuggestion>(HttpClient.GetPronunciationSuggestions(token, "ws-pro", "v-emma", "other").Result).PersonalList);

            var library = Service.Read<PronunciationLibraryResponse>(HttpClient.PronunciationLibraryAsync(token, "ws-pro").Result);
            // The synced entry is listed under "French", though the Pronunciation sent carried no
            // language, only VoiceId v-lea.
            Assert.Equal("Soldevik", library.PrivateSuggestionsByLanguage["French"].Single().Word);
        }

        [Fact]
        public void ProjectPronunciationsAreSavedWithTheProject()
        {
            var token = Service.IdToken();
            var id = Service.NewProject(token).ProjectId;
            var bulk = new PronunciationCustomizationBulk
            {
                ProjectPronunciations = new List<Pronunciation> { new Pronunciation { Word = "GIF", Alternate = "jif", SayAs = true, VoiceId = "v-emma" } },
                ParaPronunciations = new List<Pronunciation>()
            };
            Assert.Equal(HttpStatusCode.OK, HttpClient.SavePronunciationsBulkAsync(token, "ws-pro", id, Service.Json(bulk)).Result.StatusCode);

            var project = Service.Read<ProjectV2>(HttpClient.GetProjectDetailsAsync(token, id, "ws-pro", "Deck.pptx").Result);
            // The project entry comes back as the project's Pronunciations, with its alternate
            // kept.
            Assert.Equal("jif", project.Pronunciations.Single().Alternate);
        }
    }
}
