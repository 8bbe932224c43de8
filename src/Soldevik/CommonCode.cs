/*
 * Shared helpers for the voice project. They build block and sub-block objects and the property
 * payloads used for sync and rendering, and read block and sub-block ids from the project of the
 * active presentation. They also pack and unpack ids in underscore-joined control names and slide
 * tags, and manage PowerPoint tags and embedded audio. Most helpers read state through
 * CurrentContext.Get(), which resolves the Globals of the active presentation, so one must be
 * registered. The reset and logout handlers tear that state down in a fixed order, while
 * SetFeatureFlags and HandleHttpErrors turn server responses into Globals flags and user messages.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.Json;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace Soldevik
{
    public static class CommonCode
    {
        /// <summary>
        /// Builds an empty block whose voice is copied field by field from the first voice of the
        /// first voice group. UserVoices must hold at least one group with at least one voice, or
        /// the indexing throws. Rate and pitch start at 0 and style is empty.
        /// </summary>
        public static BlockV2 CreateBlock(string blockId)
        {
            Globals globals = CurrentContext.Get();

            return new BlockV2
            {
                BlockId = blockId,
                Rate = 0,
                Pitch = 0,
                Style = "",
                Voice = new Voice
                {
                    VoicePlanType = globals.UserVoices.VoiceGroups[0].Voices[0].VoicePlanType,
                    VoiceId = globals.UserVoices.VoiceGroups[0].Voices[0].VoiceId,
                    Language = globals.UserVoices.VoiceGroups[0].Voices[0].Language,
                    Accent = globals.UserVoices.VoiceGroups[0].Voices[0].Accent,
                    VoiceName = globals.UserVoices.VoiceGroups[0].Voices[0].VoiceName,
                    VoiceStyles = globals.UserVoices.VoiceGroups[0].Voices[0].VoiceStyles,
                    Gender = globals.UserVoices.VoiceGroups[0].Voices[0].Gender,
                    Avatar = globals.UserVoices.VoiceGroups[0].Voices[0].Avatar
                },
                SubBlocks = new System.Collections.Generic.List<SubBlockV2>()
            };
        }

        /// <summary>
        /// A new sub-block starts at render version 0, flagged as needing rendering, with no render
        /// yet and status IDLE; the phrase list reference is stored as given.
        /// </summary>
        public static SubBlockV2 CreateSubBlock(string subBlockId, System.Collections.Generic.List<PhraseProperty> phrasePropertiesList)
        {
            return new SubBlockV2
            {
                SubBlockId = subBlockId,
                RenderVersion = 0,
                PhrasePropertiesList = phrasePropertiesList,
                NeedsRendering = true,
                RenderExists = false,
                RenderStatus = RenderStatus.IDLE
            };
        }

        public static System.Collections.Generic.List<string> GetListOfBlockIds()
        {
            System.Collections.Generic.List<string> blockIds = CurrentContext.Get().Project.Blocks.Select(s => s.BlockId).ToList();
            return blockIds;
        }

        /// <summary>
        /// Enumerable.Last throws InvalidOperationException when the project has no blocks.
        /// </summary>
        public static System.Collections.Generic.List<string> GetSubBlockIdsFromLastBlock()
        {
            System.Collections.Generic.List<string> subblockIds = CurrentContext.Get().Project.Blocks.Last().SubBlocks.Select(s => s.SubBlockId).ToList();
            return subblockIds;
        }

        /// <summary>
        /// Maps every block id to its sub-block ids; ToDictionary throws ArgumentException if two
        /// blocks share an id.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetAllBlockIdSubBlockIdsMap()
        {
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> allblockIdAndsubblockIdsMap = CurrentContext.Get().Project.Blocks.ToDictionary(
                b => b.BlockId,
                b => b.SubBlocks.Select(s => s.SubBlockId).ToList()
            );
            return allblockIdAndsubblockIdsMap;
        }

        /// <summary>
        /// Returns a map with one entry for the matching block, or an empty map when no block has
        /// that id.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetBlockIdSubBlockIdsMap(string blockId)
        {
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> blockIdAndSubBlockIdsMap = CurrentContext.Get().Project.Blocks
                .Where(b => b.BlockId == blockId)
                .ToDictionary(key => key.BlockId, value => value.SubBlocks.Select(s => s.SubBlockId).ToList());
            return blockIdAndSubBlockIdsMap;
        }

        /// <summary>
        /// Defaults for a fresh block: the first available voice, zero pitch, rate and volume, and
        /// no style. Action is not set here, so it keeps its default value.
        /// </summary>
        public static BlockProperties CreateBlockProperties()
        {
            Globals globals = CurrentContext.Get();
            return new BlockProperties
            {
                VoiceId = globals.UserVoices.VoiceGroups[0].Voices[0].VoiceId,
                Pitch = 0,
                Rate = 0,
                Volume = 0,
                Style = ""
            };
        }

        /// <summary>
        /// Copies voice id, pitch, rate and style from the block; volume is always 0.
        /// </summary>
        public static BlockProperties CreateBlockProperties(BlockV2 block)
        {
            return new BlockProperties
            {
                VoiceId = block.Voice.VoiceId,
                Pitch = block.Pitch,
                Rate = block.Rate,
                Volume = 0,
                Style = block.Style
            };
        }

        /// <summary>
        /// A delete payload sets only Action; every other field keeps its default.
        /// </summary>
        public static BlockProperties DeleteBlockProperties()
        {
            return new BlockProperties
            {
                Action = Action.DELETE,
            };
        }

        public static SubBlockProperties DeleteSubBlockProperties()
        {
            return new SubBlockProperties
            {
                Action = Action.DELETE,
            };
        }

        /// <summary>
        /// Wraps the whole text in a single phrase and marks the payload as a TEXT upsert.
        /// </summary>
        public static SubBlockProperties CreateSubBlockProperties(string text)
        {
            return new SubBlockProperties
            {
                Action = Action.UPSERT,
                ParaType = ParaType.TEXT,
                PhrasePropertiesList = new System.Collections.Generic.List<PhraseProperty>()
                             {
                                 new PhraseProperty
                                 {
                                     Text = text,
                                 }
                             }
            };
        }

        public static SubBlockProperties CreateSubBlockProperties(System.Collections.Generic.List<PhraseProperty> phrasePropertiesList)
        {
            return new SubBlockProperties
            {
                Action = Action.UPSERT,
                ParaType = ParaType.TEXT,
                PhrasePropertiesList = phrasePropertiesList
            };
        }

        /// <summary>
        /// Builds a document with one paragraph holding one run, so the line shows as a single
        /// unformatted paragraph.
        /// </summary>
        public static System.Windows.Documents.FlowDocument GetFlowDocument(string line)
        {
            System.Windows.Documents.FlowDocument flowDoc = new System.Windows.Documents.FlowDocument();

            // Create the run
            System.Windows.Documents.Run run = new System.Windows.Documents.Run(line);

            // Create the paragraph
            System.Windows.Documents.Paragraph paragraph = new System.Windows.Documents.Paragraph(run);

            // Add the paragraph to the FlowDocument
            flowDoc.Blocks.Add(paragraph);
            return flowDoc;
        }

        public static string GetSubBlockId()
        {
            string subBlockId = NumberGenerator.GenerateId(prefix: StringConstants.SUB_BLOCK);
            return subBlockId;
        }

        public static string GetBlockID()
        {
            string blockId = NumberGenerator.GenerateId(prefix: StringConstants.BLOCK);
            return blockId;
        }

        /// <summary>
        /// Returns the user to workspace selection. The project and workspace ids are removed from
        /// the session and block and sub-block tags are stripped from the slides. The voice cache,
        /// task pane and block list are then cleared before navigation. Unlike HandleLogOut, this
        /// uses Session and TaskPaneControl without null checks, so both must exist.
        /// </summary>
        public static void HandleResetProject()
        {
            Globals.LOG_FUNCTION("HandleResetProject");
            Globals globals = CurrentContext.Get();
            globals.Session.DeleteProjectId();
            globals.Session.DeleteWorkspaceId();
            UnlinkSlideData();
            globals.VoiceCache?.Dispose();
            globals.TaskPaneControl.Reset();
            globals.Project?.Blocks?.Clear();
            globals.NavigationService.NavigateTo(new melvebex.WorkspaceSelectionPage.WorkspaceSelectionPage());
        }

        /// <summary>
        /// Deletes the stored tokens and clears the cache, task pane and blocks before showing the
        /// login page; project and workspace ids and slide tags stay in place.
        /// </summary>
        public static void HandleLogOut()
        {
            Globals.LOG_FUNCTION("HandleLogOut");
            Globals globals = CurrentContext.Get();
            globals.Session?.DeleteTokens();
            globals.VoiceCache?.Dispose();
            globals.TaskPaneControl?.Reset();
            globals.Project?.Blocks?.Clear();
            globals.NavigationService.NavigateTo(new melvebex.Login.LoginPage());
        }

        /// <summary>
        /// Strips the block-id tag from every slide and the sub-block tag from every shape of the
        /// active presentation, detaching slides from project blocks without removing any shape.
        /// </summary>
        public static void UnlinkSlideData()
        {
            Globals.LOG_FUNCTION("UnlinkSlideData");
            PowerPoint.Presentation presentation = melvebex.Globals.ThisAddIn.Application.ActivePresentation;
            if (presentation.Slides.Count > 0)
            {
                foreach (PowerPoint.Slide slide in presentation.Slides)
                {
                    // PowerPoint returns an empty string for a tag that is not set, so a non-empty
                    // value marks a tagged slide or shape.
                    if (slide.Tags[StringConstants.TAG_BLOCK_ID].Length > 0)
                        slide.Tags.Delete(StringConstants.TAG_BLOCK_ID);
                    foreach (PowerPoint.Shape sh in slide.Shapes)
                    {
                        if (sh.Tags[StringConstants.SUB_BLOCK].Length > 0)
                            sh.Tags.Delete(StringConstants.SUB_BLOCK);
                    }
                }
            }
        }

        /// <summary>
        /// Embeds an audio file on the slide with the given id, first deleting any shape tagged
        /// with the same sub-block id so the sub-block keeps a single audio shape there. slideId
        /// must parse as an int, or int.Parse throws.
        /// </summary>
        public static void AddAudioToSlide(string filepath, string slideId, string subBlockId)
        {
            Globals.LOG_FUNCTION("AddAudioToSlide");
            int slideID = int.Parse(slideId);
            PowerPoint.Presentation presentation = melvebex.Globals.ThisAddIn.Application.ActivePresentation;
            PowerPoint.Slide slide = presentation.Slides.FindBySlideID(slideID);

            // remove existing audio file with same subblockId
            if (slide.Shapes.Count > 0)
            {
                foreach (PowerPoint.Shape sh in slide.Shapes)
                {
                    if (sh.Tags[StringConstants.SUB_BLOCK] == subBlockId)
                        sh.Delete();
                }
            }

            // The file is embedded rather than linked and placed at the top-left corner; -1 for
            // width and height leaves the size at its default.
            var shape = slide.Shapes.AddMediaObject2(
               FileName: filepath,
               LinkToFile: Microsoft.Office.Core.MsoTriState.msoFalse,
               SaveWithDocument: Microsoft.Office.Core.MsoTriState.msoTrue,
               Left: 0f,
               Top: 0f,
               Width: -1f,
               Height: -1f);

            //Hide the object on entry
            shape.AnimationSettings.PlaySettings.PlayOnEntry = Microsoft.Office.Core.MsoTriState.msoTrue;
            // With hide-while-not-playing, pause-animation and zero advance time, the clip starts
            // with the slide, stays invisible, and the slide show waits for it to finish.
            shape.AnimationSettings.PlaySettings.HideWhileNotPlaying = Microsoft.Office.Core.MsoTriState.msoTrue;
            shape.AnimationSettings.PlaySettings.PauseAnimation = Microsoft.Office.Core.MsoTriState.msoTrue;
            shape.AnimationSettings.AdvanceTime = 0f;

            // This tag is what the delete loop above and UnlinkSlideData match on.
            shape.Tags.Add(StringConstants.SUB_BLOCK, subBlockId);

        }

        public static string ConcatenateLanguageAndAccent(string language, string accent)
        {
            // For example, ("Chinese", "Simplified") gives "Chinese - Simplified"; a null or empty
            // accent returns the language alone.
            return string.IsNullOrEmpty(accent) == false ? $"{language} - {accent}" : language;
        }

        /// <summary>
        /// Control names are underscore-joined, with the block id in part 1 and the sub-block id in
        /// part 2, so "x_B1_S1" gives (B1, S1). Fewer parts throw IndexOutOfRangeException, and an
        /// underscore inside an id is split as a separator.
        /// </summary>
        public static (string blockId, string subBlockId) ExtractBlockControlIds(string name)
        {
            string[] names = name.Split('_');
            string blockId = names[1];
            string subBlockId = names[2];
            return (blockId, subBlockId);
        }

        /// <summary>
        /// Same scheme with the slide id added: parts 1, 2 and 3 give slide, block and sub-block
        /// ids, and part 0 is ignored.
        /// </summary>
        public static (string slideId, string blockId, string subBlockId) ExtractSubBlockControlIds(string name)
        {
            string[] names = name.Split('_');
            string slideId = names[1];
            string blockId = names[2];
            string subBlockId = names[3];
            return (slideId, blockId, subBlockId);
        }

        /// <summary>
        /// Produces the slide tag value read back by ExtractSlideTags; for example, 257 and "B1"
        /// give "257_B1".
        /// </summary>
        public static string CreateSlideIdTag(int slideId, string blockId)
        {
            return string.Format("{0}_{1}", slideId, blockId);
        }

        /// <summary>
        /// A name without an underscore yields two empty strings; otherwise parts 0 and 1 give
        /// slide and block id, and any further parts are dropped.
        /// </summary>
        public static (string slideId, string blockId) ExtractSlideTags(string name)
        {
            string slideId = string.Empty;
            string blockId = string.Empty;

            if (name.Contains("_"))
            {
                string[] names = name.Split('_');
                slideId = names[0];
                blockId = names[1];
            }

            return (slideId, blockId);
        }

        /// <summary>
        /// Packages the text-to-speech settings as an upsert of both the sub-block and its block,
        /// tagged with the render version; volume is fixed at 0.
        /// </summary>
        public static RenderProperties GetRenderProperties(TextToSpeech textToSpeech, long renderVersion)
        {
            return new RenderProperties
            {
                RenderVersion = renderVersion,
                SubBlockProperties = new SubBlockProperties
                {
                    ParaType = ParaType.TEXT,
                    Action = Action.UPSERT,
                    PhrasePropertiesList = textToSpeech.PhraseProperties
                },
                BlockProperties = new BlockProperties
                {
                    Action = Action.UPSERT,
                    VoiceId = textToSpeech.VoiceId,
                    Style = textToSpeech.Style,
                    Rate = textToSpeech.Rate,
                    Pitch = textToSpeech.Pitch,
                    Volume = 0,
                },
            };
        }

        /// <summary>
        /// EnterpriseWorkspace, PowerPointEnabled and IsFreeTrialOngoing are rewritten on each
        /// call; TrailEndDate is only written when a trial is found.
        /// </summary>
        public static void SetFeatureFlags(Globals globals, PptWorkspace pptWorkspace, string serverDateTime)
        {
            SetEnterPriseWorkspaceFlag(globals, pptWorkspace);
            SetPowerpointFeatureFlag(globals, pptWorkspace);
            CheckForFreeTrail(globals, pptWorkspace, serverDateTime);
        }

        private static void SetEnterPriseWorkspaceFlag(Globals globals, PptWorkspace pptWorkspace)
        {
            // A case-sensitive substring test, so any plan display name containing "Enterprise"
            // counts.
            if (pptWorkspace.Data.PricingPlanDisplayName.Contains("Enterprise"))
            {
                globals.EnterpriseWorkspace = true;
            }
            else
            {
                globals.EnterpriseWorkspace = false;
            }
        }

        private static void SetPowerpointFeatureFlag(Globals globals, PptWorkspace pptWorkspace)
        {
            globals.PowerPointEnabled = pptWorkspace.Data.Enabled;
        }

        /// <summary>
        /// A trial is only checked when the workspace is not enabled. It counts as ongoing while
        /// the server time is at or before the trial end, which is read from Unix milliseconds as
        /// UTC.
        /// </summary>
        private static void CheckForFreeTrail(Globals globals, PptWorkspace pptWorkspace, string serverDateTime)
        {
            globals.IsFreeTrialOngoing = false;
            if (pptWorkspace.Data.Enabled == false)
            {
                DateTime serverDateTimeObj;
                if (string.IsNullOrEmpty(serverDateTime))
                {
                    // If response date is not there, the latest time is used to disable PPT plug-in
                    serverDateTimeObj = DateTime.MaxValue;
                }
                else
                {
                    // The server time must match this exact GMT pattern in the invariant culture,
                    // or ParseExact throws FormatException.
                    serverDateTimeObj = DateTime.ParseExact(serverDateTime, "ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture);
                }
                DateTimeOffset dateEpoch = DateTimeOffset.FromUnixTimeMilliseconds(pptWorkspace.Data.TrialEndingAtMillis);

                DateTime convertedTime = dateEpoch.UtcDateTime;

                // With a missing server time, serverDateTimeObj is DateTime.MaxValue, so this test
                // fails for any trial end below it and the flag stays false.
                if (serverDateTimeObj <= convertedTime)
                {
                    globals.IsFreeTrialOngoing = true;
                    // The end date is stored as text: day without a leading zero, short month name
                    // and four-digit year.
                    globals.TrailEndDate = convertedTime.ToString("d MMM yyyy", CultureInfo.InvariantCulture);
                }
            }
        }
        

        /// <summary>
        /// Turns a failed response into a user message. Status 0 is read as no connection and
        /// returns early. Any ACCESS_DENIED response shows the server's message. A plain 401 shows
        /// a session-expired dialog, and everything else shows a generic toast. Every path except
        /// status 0 ends with the warning log below.
        /// </summary>
        public static void HandleHttpErrors(HttpResponse httpResponse) {
            Globals globals = CurrentContext.Get();
            if (httpResponse.StatusCode == 0)
            {
                globals.ToastMessage(ToastMessageLoggingStates.WARN, StringConstants.MSG_INTERNET_UNAVAILABLE);
                Serilog.Log.Warning("No Internet Connection");
                return;
            }
            if (httpResponse.StatusCode == HttpStatusCode.Unauthorized)
            {
                if (httpResponse.ResponseCode == ResponseCode.ACCESS_DENIED)
                {
                    // Web defaults give camelCase, case-insensitive property matching, so the
                    // server's error body maps onto AccessDeniedException.
                    var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                    var errorObject = JsonSerializer.Deserialize<AccessDeniedException>(httpResponse.Content, options);
                    globals.ToastMessage(ToastMessageLoggingStates.WARN, errorObject.Message);

                }
                else
                {
                    // The dialog is shown through the task pane's dispatcher so the UI is touched
                    // on its own thread; pressing OK navigates to the login page.
                    globals.TaskPaneControl.Dispatcher.Invoke(() =>
                    {
                        AlertDialogs.ShowMessageDialog(
                            StringConstants.TITLE_SESSION_EXPIRED,
                            StringConstants.MSG_SESSION_EXPIRED,
                            () => { globals.NavigationService.NavigateTo(new melvebex.Login.LoginPage()); },
                            null,
                            "OK"
                        );
                    });
                }
            }
            else if (httpResponse.ResponseCode == ResponseCode.ACCESS_DENIED)
            {
                var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                var errorObject = JsonSerializer.Deserialize<AccessDeniedException>(httpResponse.Content, options);
                globals.ToastMessage(ToastMessageLoggingStates.WARN, errorObject.Message);
            }
            else
            {
                globals.ToastMessage(ToastMessageLoggingStates.WARN, "Something went wrong");
            }
            Serilog.Log.Warning($"Request failed with status = {httpResponse.StatusCode}, ResponseMessage = {httpResponse.ResponseMessage}, Content = {httpResponse.Content}");
        }

    }
}
