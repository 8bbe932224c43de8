/*
 * Render syncs one block holding one sub-block, starts a version-1 render and polls its status at
 * most ten times, and both tests build on it. The first test records each polled status, checks
 * the audio and sees the project read mark the sub-block as rendered. The second test starts an
 * export before any render, which runs and then fails. It then renders, exports again, polls until
 * the export stops running and opens the zip, which holds one SRT file.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using Xunit;

namespace Soldevik.Tests
{
    public class RenderTests
    {
        /// <summary>
        /// Syncs one block with one sub-block, renders it as version 1 and polls its status the way
        /// BlockControl.Render reads it: a status under another version is passed over, and the
        /// first one under version 1 settles the render (DONE succeeds, anything else fails).
        /// </summary>
        internal static SubBlockRenderResponse Render(string token, string projectId, string workspaceId, string voiceId, List<PhraseProperty> phrases, List<string> statuses = null)
        {
            // The four syncs set up BLK1 with the given voice, holding SBL1 built from the
            // phrases; the render request below names only SBL1.
            HttpClient.SyncOrderBlockAsync(token, projectId, workspaceId, Service.Json(new[] { "BLK1" })).Wait();
            HttpClient.SyncBlockPropertiesAsync(token, projectId, workspaceId, Service.Json(new Dictionary<string, BlockProperties> { { "BLK1", new BlockProperties { VoiceId = voiceId } } })).Wait();
            HttpClient.SyncSubBlockOrderAsync(token, projectId, workspaceId, Service.Json(new Dictionary<string, string[]> { { "BLK1", new[] { "SBL1" } } })).Wait();
            HttpClient.SyncSubBlockPropertiesAsync(token, projectId, workspaceId, Service.Json(PronunciationHelper.CreateSubBlockPropertyMap("SBL1", phrases))).Wait();

            var tts = new TextToSpeech { VoiceId = voiceId, Style = "", PhraseProperties = phrases };
            // The 1 passed to GetRenderProperties is the render version that the polling loop
            // waits for.
            var body = Service.Json(new Dictionary<string, RenderProperties> { { "SBL1", CommonCode.GetRenderProperties(tts, 1) } });
            var started = HttpClient.RenderSubBlocks(token, projectId, workspaceId, body, CancellationToken.None).Result;
            Assert.Equal(ResponseCode.SUCCESS, started.ResponseCode);

            // There is no delay between polls; the first test expects a different status on each
            // of three consecutive requests.
            for (int poll = 0; poll < 10; poll++)
            {
                var status = Service.Read<GroupedSubBlockRenderResponse>(HttpClient.RenderSubBlocksStatus(token, projectId, workspaceId, Service.Json(new[] { "SBL1" }), CancellationToken.None).Result);
                var subBlock = status.SubBlocks["SBL1"];
                statuses?.Add($"{subBlock.RenderStatus} {subBlock.RenderVersion}");
                // The first status under version 1 is returned whatever its RenderStatus, so
                // callers check for DONE themselves.
                if (subBlock.RenderVersion == 1)
                {
                    return subBlock;
                }
            }
            // Null means version 1 did not appear within ten polls.
            return null;
        }

        [Fact]
        public void ARenderIsQueuedThenProcessedThenItsAudioFetched()
        {
            var token = Service.IdToken();
            var project = Service.NewProject(token);
            var phrases = new List<PhraseProperty>
            {
                new PhraseProperty { Text = "Fifteen letters" },
                new PhraseProperty { Text = "[pause medium]", IsPause = true }
            };
            var statuses = new List<string>();

            var done = Render(token, project.ProjectId, "ws-pro", "v-emma", phrases, statuses);

            // The two statuses under version 0 are passed over, and the third poll settles the
            // render.
            Assert.Equal(new[] { "QUEUED 0", "PROCESSING 0", "DONE 1" }, statuses);
            Assert.Equal(RenderStatus.DONE, done.RenderStatus);
            // The length is compared to 2.0 at two decimal places.
            Assert.Equal(2.0, done.RenderLength, 2);
            var audio = HttpClient.GetAudioDataAsync(done.AudioUrl, CancellationToken.None).Result;
            Assert.Equal(HttpStatusCode.OK, audio.StatusCode);
            // Worked: 2 * 8000 * 2 is 32000, plus 44 is 32044 bytes; the first 2 matches the 2.0
            // RenderLength above.
            Assert.Equal(44 + 2 * 8000 * 2, audio.RawBytes.Length);

            var read = Service.Read<ProjectV2>(HttpClient.GetProjectDetailsAsync(token, project.ProjectId, "ws-pro", "Deck.pptx").Result);
            var subBlock = read.Blocks[0].SubBlocks[0];
            // After a DONE render the read flips both flags, the opposite of the unrendered
            // sub-block in ProjectTests.
            Assert.True(subBlock.RenderExists);
            Assert.False(subBlock.NeedsRendering);
        }

        [Fact]
        public void AnExportZipsTheSrtOfTheRenderedBlocks()
        {
            var token = Service.IdToken();
            var project = Service.NewProject(token, file: "Talk.pptx");
            // The anonymous object's names are already camelCase as written, so Json sends them
            // unchanged.
            var export = Service.Json(new { modelType = "SINGLE_SRT", scope = "PROJECT", fileExportResolution = "BLOCK" });

            var nothing = HttpClient.ExportTranscriptionFileAsync(token, project.ProjectId, "ws-pro", export).Result;
            // An export request answers with a task id in its content even when nothing has been
            // rendered.
            var emptyTask = System.Text.Json.JsonDocument.Parse(nothing.Content).RootElement.GetProperty("taskId").GetString();
            // The same task id reports RUNNING on the first status call and FAILED on the second.
            Assert.Equal(GenericStatus.RUNNING, Service.Read<DownloadProjectStatusResponse>(HttpClient.ExportTextFileStatusAsync(token, project.ProjectId, "ws-pro", emptyTask).Result).exportStatus);
            Assert.Equal(GenericStatus.FAILED, Service.Read<DownloadProjectStatusResponse>(HttpClient.ExportTextFileStatusAsync(token, project.ProjectId, "ws-pro", emptyTask).Result).exportStatus);

            // Render's result is not checked here; the export below depends on it having reached
            // version 1.
            Render(token, project.ProjectId, "ws-pro", "v-emma", new List<PhraseProperty> { new PhraseProperty { Text = "Thirty letters, more or less.." } });
            var started = HttpClient.ExportTranscriptionFileAsync(token, project.ProjectId, "ws-pro", export).Result;
            var taskId = System.Text.Json.JsonDocument.Parse(started.Content).RootElement.GetProperty("taskId").GetString();
            DownloadProjectStatusResponse status = null;
            // The status starts as null, so the loop always polls at least once, and it stops on
            // the first status other than RUNNING or after ten polls.
            for (int poll = 0; poll < 10 && (status == null || status.exportStatus == GenericStatus.RUNNING); poll++)
            {
                status = Service.Read<DownloadProjectStatusResponse>(HttpClient.ExportTextFileStatusAsync(token, project.ProjectId, "ws-pro", taskId).Result);
            }
            Assert.Equal(GenericStatus.COMPLETED, status.exportStatus);

            var zip = HttpClient.GetZipFileAsync(status.DownloadUrl).Result;
            using (var archive = new ZipArchive(new MemoryStream(zip.RawBytes)))
            {
                var entry = archive.Entries.Single();
                // The single entry is named after the project file: "Talk.pptx" gives "Talk.srt".
                Assert.Equal("Talk.srt", entry.Name);
                var srt = new StreamReader(entry.Open()).ReadToEnd();
                // One cue numbered 1 runs from 0 to 2 seconds with the sub-block's text, and every
                // line ends in "\n" alone.
                Assert.Equal("1\n00:00:00,000 --> 00:00:02,000\nThirty letters, more or less..\n", srt);
            }
        }
    }
}
