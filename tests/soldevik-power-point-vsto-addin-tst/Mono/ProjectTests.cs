/*
 * Exercises the project calls of HttpClient, where GetProjectDetailsAsync both creates a project
 * (through Service.NewProject) and reads one by id. The response code carried beside the HTTP
 * status tells a missing project from one held by another workspace. The workspace state call
 * carries the server's Date header. The four sync calls (block order, block properties, sub-block
 * order and sub-block properties), including delete entries, shape what a later project read
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using Xunit;

namespace Soldevik.Tests
{
    public class ProjectTests
    {
        [Fact]
        public void ANewProjectIsNamedAfterTheFileAndReadBackById()
        {
            var token = Service.IdToken();
            var project = Service.NewProject(token, file: "Quarterly review.pptx");
            // The project name comes from the file name without its extension: "Quarterly
            // review.pptx" gives "Quarterly review".
            Assert.Equal("Quarterly review", project.ProjectName);

            var response = HttpClient.GetProjectDetailsAsync(token, project.ProjectId, "ws-pro", "Quarterly review.pptx").Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // ResponseCode is checked separately from the HTTP status; the next test needs both to
            // tell its two cases apart.
            Assert.Equal(ResponseCode.SUCCESS, response.ResponseCode);
            Assert.Equal(project.ProjectId, Service.Read<ProjectV2>(response).ProjectId);
        }

        [Fact]
        public void TheResponseCodeTellsAMissingProjectFromAnotherWorkspacesOne()
        {
            var token = Service.IdToken();
            var missing = HttpClient.GetProjectDetailsAsync(token, "prjmissing", "ws-pro", "Deck.pptx").Result;
            // A missing project still comes back with HTTP 200, so a caller must look at
            // ResponseCode and not at StatusCode alone.
            Assert.Equal(HttpStatusCode.OK, missing.StatusCode);
            Assert.Equal(ResponseCode.PROJECT_NOT_FOUND, missing.ResponseCode);

            var project = Service.NewProject(token);
            // The project was made under ws-pro, NewProject's default, so reading it under ws-ent
            // is refused.
            var denied = HttpClient.GetProjectDetailsAsync(token, project.ProjectId, "ws-ent", "Deck.pptx").Result;
            Assert.Equal(HttpStatusCode.Unauthorized, denied.StatusCode);
            Assert.Equal(ResponseCode.ACCESS_DENIED, denied.ResponseCode);
            // The 401 body still deserializes, as an AccessDeniedException carrying the message.
            Assert.Equal("Unauthorized", Service.Read<AccessDeniedException>(denied).Message);
        }

        [Fact]
        public void PptStateCarriesTheServerDateInHttpFormat()
        {
            var response = HttpClient.GetPPTState(Service.IdToken(), "ws-free").Result;
            var state = Service.Read<PptWorkspace>(response);
            Assert.False(state.Data.Enabled);
            // ParseExact accepts only the HTTP date shape, for example "Mon, 14 Dec 2026 10:00:00
            // GMT", and throws on any other, failing the test.
            var serverTime = DateTime.ParseExact(response.DateTime, "ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture);
            // A five-minute window on either side allows for clock difference between this machine
            // and the service.
            Assert.InRange(serverTime, DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(5));
        }

        [Fact]
        public void TheFourSyncCallsShapeWhatTheProjectReadReturns()
        {
            var token = Service.IdToken();
            var id = Service.NewProject(token).ProjectId;
            var block = new BlockV2 { BlockId = "BLK1", Pitch = 2, Rate = 10, Style = "Cheerful", Voice = new Voice { VoiceId = "v-emma" } };

            // The order names BLK2 before BLK1; BLK2 is deleted further down, so only BLK1 is left
            // to read back.
            HttpClient.SyncOrderBlockAsync(token, id, "ws-pro", Service.Json(new[] { "BLK2", "BLK1" })).Wait();
            // Both blocks get properties built from the same BlockV2, whose voice is given only by
            // VoiceId.
            HttpClient.SyncBlockPropertiesAsync(token, id, "ws-pro", Service.Json(new Dictionary<string, BlockProperties>
            {
                { "BLK1", CommonCode.CreateBlockProperties(block) },
                { "BLK2", CommonCode.CreateBlockProperties(block) }
            })).Wait();
            HttpClient.SyncSubBlockOrderAsync(token, id, "ws-pro", Service.Json(new Dictionary<string, string[]> { { "BLK1", new[] { "SBL1", "SBL2" } }, { "BLK2", new[] { "SBL3" } } })).Wait();
            HttpClient.SyncSubBlockPropertiesAsync(token, id, "ws-pro", Service.Json(new Dictionary<string, SubBlockProperties>
            {
                { "SBL1", CommonCode.CreateSubBlockProperties("Hello there") },
                { "SBL2", CommonCode.CreateSubBlockProperties("second") },
                { "SBL3", CommonCode.CreateSubBlockProperties("other slide") }
            })).Wait();
            // Sending DeleteBlockProperties for BLK2 removes that block, so the read below finds a
            // single block.
            HttpClient.SyncBlockPropertiesAsync(token, id, "ws-pro", Service.Json(new Dictionary<string, BlockProperties> { { "BLK2", CommonCode.DeleteBlockProperties() } })).Wait();
            // Deleting SBL2 leaves SBL1 as the only sub-block of BLK1.
            var deleted = HttpClient.SyncSubBlockPropertiesAsync(token, id, "ws-pro", Service.Json(new Dictionary<string, SubBlockProperties> { { "SBL2", CommonCode.DeleteSubBlockProperties() } })).Result;
            Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);

            var project = Service.Read<ProjectV2>(HttpClient.GetProjectDetailsAsync(token, id, "ws-pro", "Deck.pptx").Result);
            var only = Assert.Single(project.Blocks);
            Assert.Equal("BLK1", only.BlockId);
            Assert.Equal(10, only.Rate);
            Assert.Equal("Cheerful", only.Style);
            // Only VoiceId v-emma was synced, yet the read returns the voice name "Emma" as well.
            Assert.Equal("Emma", only.Voice.VoiceName);
            var subBlock = Assert.Single(only.SubBlocks);
            Assert.Equal("Hello there", subBlock.PhrasePropertiesList[0].Text);
            // SBL1 has text but was never rendered, so the read marks it as needing rendering.
            Assert.True(subBlock.NeedsRendering);
        }
    }
}
