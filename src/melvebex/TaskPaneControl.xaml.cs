/*
 * Edits a project as a list of BlockControls, named with their slide id and block id so each
 * handler can find the matching BlockV2 in the shared project and its slide. Each block action
 * changes the model in CurrentContext, updates the control, then sends only the changed pieces to
 * the service through Sync. Rendering first merges a block's sub-blocks into one. Playback gets
 * the audio from the voice cache or downloads it, and plays it on one WaveOutEvent at a time.
 * PlayingBlock and ActiveBlock track the playing and the selected block. Generating, adding to a
 * slide and RenderAllBlocks first check the plan and show an upgrade dialog when it blocks them.
 */
using melvebex.Components;
using melvebex.Dialogs;
using NAudio.Wave;
using Serilog;
using Soldevik;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace melvebex
{
    /// <summary>
    /// The editor: one BlockControl per project block, in project order, with its sub-blocks.
    /// </summary>
    public partial class TaskPaneControl : UserControl
    {
        #region fields / properties
        /// <summary>
        /// The selected block, drawn with a dark border and an open voice panel; at most one at a
        /// time, and cleared by Reset and by deleting that block.
        /// </summary>
        private BlockControl ActiveBlock { get; set; }
        /// <summary>
        /// Set by PlayBlock and cleared by StopPlayback; StopPlayback puts this block back to
        /// RENDERED.
        /// </summary>
        private BlockControl PlayingBlock { get; set; }
        /// <summary>
        /// The newest player; each older player is disposed when its PlaybackStopped event arrives.
        /// </summary>
        private WaveOutEvent WavOutEvent { get; set; }
        #endregion

        public TaskPaneControl()
        {
            InitializeComponent();
            Soldevik.Globals.LOG_FUNCTION();
        }

        /// <summary>
        /// The list is built from the project whenever the page is shown empty.
        /// </summary>
        private void TaskPaneControl_Loaded(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            Soldevik.Globals globals = CurrentContext.Get();
            TextBlockTrial.Text = $"Free trial ends on {globals.TrailEndDate}";
            // The trial text is shown only while the trial is ongoing.
            TextBlockTrial.Visibility = globals.IsFreeTrialOngoing ? Visibility.Visible : Visibility.Collapsed;
            // Loaded can fire more than once in WPF; building only into an empty panel keeps
            // blocks from being added twice.
            if (StackPanelBlocks.Children.Count == 0 && globals.Project?.Blocks != null)
            {
                foreach (BlockV2 block in globals.Project.Blocks)
                {
                    StackPanelBlocks.Children.Add(CreateBlockControl(globals, block));
                }
            }
        }

        #region public methods
        public void Reset()
        {
            Soldevik.Globals.LOG_FUNCTION();
            // Playback is stopped before the controls go, so no player keeps a removed control as
            // PlayingBlock.
            StopPlayback();
            ActiveBlock = null;
            StackPanelBlocks.Children.Clear();
        }

        public void StartSyncingState()
        {
            Soldevik.Globals.LOG_FUNCTION();
            // Dispatcher.Invoke runs the change on the UI thread, so this may be called from any
            // thread.
            Dispatcher.Invoke(() => { StackPanelSyncing.Visibility = Visibility.Visible; });
        }

        public void StopSyncingState(HttpResponse httpResponse)
        {
            Soldevik.Globals.LOG_FUNCTION();
            Dispatcher.Invoke(() => { StackPanelSyncing.Visibility = Visibility.Collapsed; });
            // The indicator is hidden first, so it also goes away when the call failed.
            if (HttpStatusCode.OK != httpResponse.StatusCode)
            {
                CommonCode.HandleHttpErrors(httpResponse);
            }
        }

        /// <summary>
        /// Renders every block that needs it; true only when all of them succeed.
        /// </summary>
        public async Task<bool> RenderAllBlocks()
        {
            Soldevik.Globals.LOG_FUNCTION();
            // A blocked plan is checked once, and then no block renders.
            if (IsPluginBlocked())
            {
                return false;
            }
            bool success = true;
            // ToList takes a snapshot, so the loop walks a fixed list while each awaited render
            // runs.
            foreach (BlockControl blockControl in StackPanelBlocks.Children.OfType<BlockControl>().ToList())
            {
                if (blockControl.MediaState == MediaStateEnum.NOT_RENDERED)
                {
                    // &= records a failure but keeps rendering the remaining blocks. Blocks in any
                    // other state are skipped and do not lower the result.
                    success &= await RenderBlock(blockControl);
                }
            }
            return success;
        }

        /// <summary>
        /// Marks the project's pronunciations (whole words, any case) in every sub-block's plain
        /// text except the one given ("" skips none), redraws and syncs the sub-blocks changed.
        /// </summary>
        public async void ApplyPronunciationToProject(string subBlockIdToSkip)
        {
            Soldevik.Globals.LOG_FUNCTION();
            Soldevik.Globals globals = CurrentContext.Get();
            var changed = new Dictionary<string, SubBlockProperties>();
            foreach (BlockControl blockControl in StackPanelBlocks.Children.OfType<BlockControl>())
            {
                BlockV2 block = GetBlock(blockControl);
                foreach (SubBlockControl subBlockControl in blockControl.StackPanelBlock.Children)
                {
                    (_, _, string subBlockId) = CommonCode.ExtractSubBlockControlIds(subBlockControl.Name);
                    // The sub-block id comes from the control's name; a control with no matching
                    // model sub-block is skipped.
                    SubBlockV2 subBlock = block.SubBlocks.Find(s => s.SubBlockId == subBlockId);
                    if (subBlockId == subBlockIdToSkip || subBlock == null)
                    {
                        continue;
                    }
                    // ApplyPronunciations keeps existing pronunciation phrases, so the count below
                    // can only stay the same or grow.
                    List<PhraseProperty> phrases = ApplyPronunciations(subBlock.PhrasePropertiesList, globals.Project.Pronunciations);
                    // A change is detected by counting pronunciation phrases: if a sub-block had 1
                    // and now has 2, it is updated; if the counts are equal, the rebuilt list is
                    // discarded and the model is left as it was.
                    if (phrases.Count(PronunciationHelper.IsThisPronunciationText) != subBlock.PhrasePropertiesList.Count(PronunciationHelper.IsThisPronunciationText))
                    {
                        subBlock.PhrasePropertiesList = phrases;
                        PronunciationHelper.UpdateRichTextBox(subBlockControl.SubBlockText, phrases);
                        // The sub-block and its block go to NOT_RENDERED, so the next Generate
                        // renders the new text instead of playing old audio.
                        subBlockControl.MediaState = MediaStateEnum.NOT_RENDERED;
                        blockControl.MediaState = MediaStateEnum.NOT_RENDERED;
                        changed.Add(subBlockId, CommonCode.CreateSubBlockProperties(phrases));
                    }
                }
            }
            // All changed sub-blocks go to the service in one call; nothing is sent when none
            // changed.
            if (changed.Count > 0)
            {
                await Sync(APIHelper.SyncSubBlockProperties, changed);
            }
        }
        #endregion

        #region block list
        private BlockControl CreateBlockControl(Soldevik.Globals globals, BlockV2 block)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // If no slide carries the block's tag, slideId is "" and SlideNumber is 0; for
            // example, block "b1" on SlideID 256 gives "BLK_256_b1", and with no slide it gives
            // "BLK__b1".
            PowerPoint.Slide slide = FindSlide(globals, block.BlockId);
            string slideId = slide?.SlideID.ToString() ?? string.Empty;
            BlockControl blockControl = new BlockControl
            {
                Name = $"BLK_{slideId}_{block.BlockId}",
                SlideNumber = slide?.SlideIndex ?? 0
            };
            ShowVoiceSettings(blockControl, block);
            foreach (SubBlockV2 subBlock in block.SubBlocks)
            {
                blockControl.StackPanelBlock.Children.Add(CreateSubBlockControl(slideId, block.BlockId, subBlock));
            }
            // The block starts as RENDERED whatever its sub-blocks' states; each sub-block's state
            // comes from its model.
            blockControl.MediaState = MediaStateEnum.RENDERED;

            // Handlers are attached here, once for each new control.
            blockControl.GridPreviewMouseLeftButtonUp += BlockControl_GridPreviewMouseLeftButtonUp;
            blockControl.ButtonGenerateClick += BlockControl_ButtonGenerateClick;
            blockControl.ButtonAddToSlideClick += BlockControl_ButtonAddToSlideClick;
            blockControl.ButtonDeleteClick += BlockControl_ButtonDeleteClick;
            blockControl.ButtonFetchSpeakerNotesClick += BlockControl_ButtonFetchSpeakerNotesClick;
            blockControl.ButtonApplySettingsToAllBlocksClick += BlockControl_ButtonApplySettingsToAllBlocksClick;
            blockControl.ButtonVoiceNameClick += BlockControl_ButtonVoiceNameClick;
            return blockControl;
        }

        private static SubBlockControl CreateSubBlockControl(string slideId, string blockId, SubBlockV2 subBlock)
        {
            // ExtractSubBlockControlIds later parses this name back into slide, block and
            // sub-block ids. The control is RENDERED only when a render exists and the sub-block
            // is not flagged as needing a new one.
            SubBlockControl subBlockControl = new SubBlockControl
            {
                Name = $"SBL_{slideId}_{blockId}_{subBlock.SubBlockId}",
                MediaState = subBlock.RenderExists && !subBlock.NeedsRendering ? MediaStateEnum.RENDERED : MediaStateEnum.NOT_RENDERED
            };
            PronunciationHelper.UpdateRichTextBox(subBlockControl.SubBlockText, subBlock.PhrasePropertiesList);
            return subBlockControl;
        }

        private static void ShowVoiceSettings(BlockControl blockControl, BlockV2 block)
        {
            // This is called after every voice or settings change, so the control always shows the
            // block's current model values.
            blockControl.VoiceName = block.Voice.VoiceName;
            blockControl.Avatar = $"https://voice-studio.example/public-assets/home/avatars/{block.Voice.Avatar}.jpg";
            blockControl.PitchValue = block.Pitch;
            blockControl.SpeedValue = block.Rate;
            blockControl.VoiceStyle = block.Style;
        }

        /// <summary>
        /// The slide whose "blockId" tag names the block, or null.
        /// </summary>
        private static PowerPoint.Slide FindSlide(Soldevik.Globals globals, string blockId)
        {
            // Scans every slide's block tag; the first slide whose tag holds the block id wins.
            foreach (PowerPoint.Slide slide in globals.ThisPresentation.Slides)
            {
                if (CommonCode.ExtractSlideTags(slide.Tags[StringConstants.TAG_BLOCK_ID]).blockId == blockId)
                {
                    return slide;
                }
            }
            return null;
        }

        private static BlockV2 GetBlock(BlockControl blockControl)
        {
            (_, string blockId) = CommonCode.ExtractBlockControlIds(blockControl.Name);
            // Returns null when no project block has the id parsed from the control's name.
            return CurrentContext.Get().Project.Blocks.Find(b => b.BlockId == blockId);
        }
        #endregion

        #region BlockControl events
        private void BlockControl_GridPreviewMouseLeftButtonUp(object sender, EventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            BlockControl blockControl = (BlockControl)sender;
            // Clicking the already active block changes nothing. Otherwise the previous block
            // loses its dark border and voice panel, and the clicked block gets them.
            if (ActiveBlock == blockControl)
            {
                return;
            }
            if (ActiveBlock != null)
            {
                ActiveBlock.BorderColor = (SolidColorBrush)FindResource("LightGray4");
                ActiveBlock.VoicePanel = Visibility.Collapsed;
            }
            ActiveBlock = blockControl;
            ActiveBlock.BorderColor = (SolidColorBrush)FindResource("DarkGray1");
            ActiveBlock.VoicePanel = Visibility.Visible;
        }

        private async void BlockControl_ButtonGenerateClick(object sender, EventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            BlockControl blockControl = (BlockControl)sender;
            // One button cycles through the states. NOT_RENDERED renders and then plays if the
            // render succeeds. RENDERED plays. PLAYING stops. Any other state, such as RENDERING,
            // does nothing.
            switch (blockControl.MediaState)
            {
                case MediaStateEnum.NOT_RENDERED:
                    if (!IsPluginBlocked() && await RenderBlock(blockControl))
                    {
                        await PlayBlock(blockControl);
                    }
                    break;
                case MediaStateEnum.RENDERED:
                    if (!IsPluginBlocked())
                    {
                        await PlayBlock(blockControl);
                    }
                    break;
                case MediaStateEnum.PLAYING:
                    StopPlayback();
                    break;
                default:
                    break;
            }
        }

        private async void BlockControl_ButtonAddToSlideClick(object sender, EventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            BlockControl blockControl = (BlockControl)sender;
            if (IsPluginBlocked())
            {
                return;
            }
            // A NOT_RENDERED block is rendered first; a failed render, like a blocked plan, ends
            // the action without touching the slide.
            if (blockControl.MediaState == MediaStateEnum.NOT_RENDERED && !await RenderBlock(blockControl))
            {
                return;
            }
            BlockV2 block = GetBlock(blockControl);
            // GetBlockAudio returns null after a failed download has been handled, so there is
            // nothing to add.
            byte[] audio = await GetBlockAudio(block);
            if (audio == null)
            {
                return;
            }

            (string slideId, _) = CommonCode.ExtractBlockControlIds(blockControl.Name);
            string subBlockId = block.SubBlocks[0].SubBlockId;
            // The leading bytes decide the extension, so the inserted file matches its real
            // format.
            string extension = CustomPronunciationDialog.IdentifyAudioFormat(audio) == AudioFormat.WAV ? ".wav" : ".mp3";
            // The temporary file is named after the first sub-block id, the same id
            // AddAudioToSlide receives with the slide id.
            string filepath = Path.Combine(Path.GetTempPath(), subBlockId + extension);
            File.WriteAllBytes(filepath, audio);
            CommonCode.AddAudioToSlide(filepath, slideId, subBlockId);
            // The file is deleted right after insertion, so the temp folder keeps no copy.
            File.Delete(filepath);

            PostMixPanelEvent(new MixPanelHelper().CreateEventForAddToSlide(CreateTextToSpeech(block), StringConstants.MPE_ENTRY_POINT_BLOCK));
            // SlideNumber was set when the control was created and is 0 for a block with no tagged
            // slide.
            CurrentContext.Get().ToastMessage(ToastMessageLoggingStates.INFO, $"Audio added to slide {blockControl.SlideNumber}");
        }

        private void BlockControl_ButtonDeleteClick(object sender, EventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            BlockControl blockControl = (BlockControl)sender;
            // Everything below runs only in the confirmation callback.
            AlertDialogs.ShowMessageDialog("Delete block", "Are you sure you want to delete this block?", async () =>
            {
                (_, string blockId) = CommonCode.ExtractBlockControlIds(blockControl.Name);
                // Stopping first returns the player to idle before its block disappears;
                // ActiveBlock is cleared for the same reason.
                if (PlayingBlock == blockControl)
                {
                    StopPlayback();
                }
                if (ActiveBlock == blockControl)
                {
                    ActiveBlock = null;
                }
                // Model and view lose the block before the two syncs. The block's properties are
                // then replaced with deletion properties, and the block order is sent again.
                CurrentContext.Get().Project.Blocks.RemoveAll(b => b.BlockId == blockId);
                StackPanelBlocks.Children.Remove(blockControl);

                await Sync(APIHelper.SyncBlockProperties, new Dictionary<string, BlockProperties> { { blockId, CommonCode.DeleteBlockProperties() } });
                await Sync(APIHelper.SyncOrderBlock, CommonCode.GetListOfBlockIds());
            });
        }

        /// <summary>
        /// Replaces the block's sub-blocks with one holding its slide's speaker notes. The old
        /// sub-blocks' audio leaves the slide with them: Add to slide replaces only the clip tagged
        /// with the new sub-block's id.
        /// </summary>
        private void BlockControl_ButtonFetchSpeakerNotesClick(object sender, EventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            BlockControl blockControl = (BlockControl)sender;
            AlertDialogs.ShowMessageDialog(StringConstants.TITLE_WARNING, StringConstants.MSG_FETCH_SPEAKER_NOTES, async () =>
            {
                Soldevik.Globals globals = CurrentContext.Get();
                (string slideId, string blockId) = CommonCode.ExtractBlockControlIds(blockControl.Name);
                BlockV2 block = globals.Project.Blocks.Find(b => b.BlockId == blockId);
                // The slide is found by the SlideID parsed from the control's name, so int.Parse
                // needs that part of the name to hold a number.
                PowerPoint.Slide slide = globals.ThisPresentation.Slides.FindBySlideID(int.Parse(slideId));
                string notes = FetchSpeakerNotesPage.FetchSpeakerNotesPage.GetSpeakerNotes(slide);
                // ToList fixes the set first, because deleting shapes while enumerating the live
                // Shapes collection would change it. Only shapes tagged with one of the block's
                // current sub-block ids are deleted.
                foreach (PowerPoint.Shape shape in slide.Shapes.Cast<PowerPoint.Shape>().Where(sh => block.SubBlocks.Exists(s => s.SubBlockId == sh.Tags[StringConstants.SUB_BLOCK])).ToList())
                {
                    shape.Delete();
                }

                var subBlockProperties = new Dictionary<string, SubBlockProperties>();
                // Each old sub-block gets deletion properties and the new sub-block gets creation
                // properties, all in the same dictionary, so one call sends both.
                block.SubBlocks.ForEach(s => subBlockProperties.Add(s.SubBlockId, CommonCode.DeleteSubBlockProperties()));
                SubBlockV2 subBlock = CommonCode.CreateSubBlock(CommonCode.GetSubBlockId(), new List<PhraseProperty> { new PhraseProperty { Text = notes } });
                block.SubBlocks = new List<SubBlockV2> { subBlock };
                subBlockProperties.Add(subBlock.SubBlockId, CommonCode.CreateSubBlockProperties(notes));

                // The view is rebuilt to the single new sub-block, and the block goes to
                // NOT_RENDERED because its text has changed.
                blockControl.StackPanelBlock.Children.Clear();
                blockControl.StackPanelBlock.Children.Add(CreateSubBlockControl(slideId, blockId, subBlock));
                blockControl.MediaState = MediaStateEnum.NOT_RENDERED;

                // Properties are synced before the order, so the order call names a sub-block the
                // service already has.
                await Sync(APIHelper.SyncSubBlockProperties, subBlockProperties);
                await Sync(APIHelper.SyncSubBlockOrder, CommonCode.GetBlockIdSubBlockIdsMap(blockId));
                PostMixPanelEvent(new MixPanelHelper().CreateEventForFetchSpeakerNotes("Yes", StringConstants.MPE_ENTRY_POINT_BLOCK));
            });
        }

        private async void BlockControl_ButtonApplySettingsToAllBlocksClick(object sender, EventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            BlockControl source = (BlockControl)sender;
            BlockV2 sourceBlock = GetBlock(source);
            // The dialog is preloaded with the source block's settings; its checkboxes choose
            // which of them are copied.
            ApplyCopiedSettingsDialog dialog = new ApplyCopiedSettingsDialog
            {
                VoiceName = sourceBlock.Voice.VoiceName,
                VoiceStyle = sourceBlock.Style,
                Pitch = sourceBlock.Pitch,
                Rate = sourceBlock.Rate
            };
            // Only an explicit true counts as accept; cancel or close changes nothing.
            if (ShowDialogOverPowerPoint(dialog) != true)
            {
                return;
            }
            bool voice = dialog.CheckBoxVoice.IsChecked == true;
            bool style = dialog.CheckBoxVoiceStyle.IsChecked == true;
            bool speed = dialog.CheckBoxSpeed.IsChecked == true;
            bool pitch = dialog.CheckBoxPitch.IsChecked == true;

            var blockProperties = new Dictionary<string, BlockProperties>();
            // The loop includes the source block. Every block is redrawn and marked NOT_RENDERED,
            // even when no box was checked.
            foreach (BlockControl blockControl in StackPanelBlocks.Children.OfType<BlockControl>())
            {
                BlockV2 block = GetBlock(blockControl);
                if (voice)
                {
                    // Each block gets its own Voice object built from the source voice.
                    block.Voice = new Voice(sourceBlock.Voice);
                }
                if (style)
                {
                    block.Style = sourceBlock.Style;
                }
                if (speed)
                {
                    block.Rate = sourceBlock.Rate;
                }
                if (pitch)
                {
                    block.Pitch = sourceBlock.Pitch;
                }
                ShowVoiceSettings(blockControl, block);
                MarkNotRendered(blockControl);
                blockProperties.Add(block.BlockId, CommonCode.CreateBlockProperties(block));
            }
            // All blocks' properties go out in one sync call.
            await Sync(APIHelper.SyncBlockProperties, blockProperties);
            PostMixPanelEvent(new MixPanelHelper().CreateEventForApplySettingsToAllBlocks(voice, style, speed, pitch));
        }

        /// <summary>
        /// The voice picker: a new voice or style changes the block and makes it need rendering.
        /// </summary>
        private async void BlockControl_ButtonVoiceNameClick(object sender, EventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            BlockControl blockControl = (BlockControl)sender;
            BlockV2 block = GetBlock(blockControl);
            // The dialog opens with the block's current voice and style selected.
            VoiceSelectionDialog dialog = new VoiceSelectionDialog(block.Voice, block.Style);
            if (ShowDialogOverPowerPoint(dialog) != true)
            {
                return;
            }
            // A fresh Voice is built from the selection; the block then needs rendering, and its
            // properties are synced.
            block.Voice = new Voice(dialog.SelectedVoice);
            block.Style = dialog.SelectedStyle;
            ShowVoiceSettings(blockControl, block);
            MarkNotRendered(blockControl);
            await Sync(APIHelper.SyncBlockProperties, new Dictionary<string, BlockProperties> { { block.BlockId, CommonCode.CreateBlockProperties(block) } });
        }

        private void ButtonSettings_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            CurrentContext.Get().NavigationService.NavigateTo(new SettingsPage.SettingsPage());
        }
        #endregion

        #region render and play
        /// <summary>
        /// Combines the block's sub-blocks into one, checks its text and renders it.
        /// </summary>
        private async Task<bool> RenderBlock(BlockControl blockControl)
        {
            Soldevik.Globals.LOG_FUNCTION();
            Soldevik.Globals globals = CurrentContext.Get();
            BlockV2 block = GetBlock(blockControl);
            // After combining, a block with sub-blocks has exactly one, so index 0 below is the
            // whole block's text; a block with no sub-blocks would fail here.
            await CombineSubBlocks(blockControl, block);
            SubBlockV2 subBlock = block.SubBlocks[0];

            int characterCount = PronunciationHelper.GetCharacterCount(subBlock.PhrasePropertiesList);
            // Empty or too long text stops with a warning toast, and no state changes to
            // RENDERING.
            if (characterCount == 0)
            {
                globals.ToastMessage(ToastMessageLoggingStates.WARN, StringConstants.MSG_EMPTY_SUBBLOCKS);
                return false;
            }
            // The limit is held as a string constant and parsed on each render.
            if (characterCount > int.Parse(StringConstants.MAX_CHARACTER_SUPPORT))
            {
                globals.ToastMessage(ToastMessageLoggingStates.WARN, $"{StringConstants.MSG_MAX_1000_CHARACTERS_REACHED_1} {characterCount} {StringConstants.MSG_MAX_1000_CHARACTERS_REACHED_2}");
                return false;
            }

            // The render asks for version RenderVersion + 1; for example, a sub-block at version 3
            // requests version 4.
            TextToSpeech textToSpeech = CreateTextToSpeech(block);
            var renderPropertiesMap = new Dictionary<string, RenderProperties>
            {
                { subBlock.SubBlockId, CommonCode.GetRenderProperties(textToSpeech, subBlock.RenderVersion + 1) }
            };
            // Sub-blocks and block show RENDERING before the call; BlockControl.Render's result is
            // the return value.
            foreach (SubBlockControl subBlockControl in blockControl.StackPanelBlock.Children)
            {
                subBlockControl.MediaState = MediaStateEnum.RENDERING;
            }
            blockControl.MediaState = MediaStateEnum.RENDERING;
            return await blockControl.Render(textToSpeech, renderPropertiesMap);
        }

        /// <summary>
        /// A block renders as one sub-block: any further sub-blocks are joined into the first and
        /// removed from the model, the view and the service.
        /// </summary>
        private async Task CombineSubBlocks(BlockControl blockControl, BlockV2 block)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // With zero or one sub-block there is nothing to merge, so nothing is synced.
            if (block.SubBlocks.Count < 2)
            {
                return;
            }
            SubBlockV2 first = block.SubBlocks[0];
            var subBlockProperties = new Dictionary<string, SubBlockProperties>();
            // For sub-blocks A, B and C, the phrases of B and C are appended to A in order. B and
            // C get deletion properties, and A gets new properties built from the merged list.
            foreach (SubBlockV2 subBlock in block.SubBlocks.Skip(1))
            {
                first.PhrasePropertiesList.AddRange(subBlock.PhrasePropertiesList ?? new List<PhraseProperty>());
                subBlockProperties.Add(subBlock.SubBlockId, CommonCode.DeleteSubBlockProperties());
            }
            block.SubBlocks = new List<SubBlockV2> { first };
            subBlockProperties.Add(first.SubBlockId, CommonCode.CreateSubBlockProperties(first.PhrasePropertiesList));

            // The first child control is taken to match the first model sub-block; every later
            // control is removed, and the first one's text is redrawn from the merged phrases.
            SubBlockControl firstControl = (SubBlockControl)blockControl.StackPanelBlock.Children[0];
            blockControl.StackPanelBlock.Children.RemoveRange(1, blockControl.StackPanelBlock.Children.Count - 1);
            PronunciationHelper.UpdateRichTextBox(firstControl.SubBlockText, first.PhrasePropertiesList);

            // Properties go first, then the block's new sub-block order, which now holds only the
            // first id.
            await Sync(APIHelper.SyncSubBlockProperties, subBlockProperties);
            await Sync(APIHelper.SyncSubBlockOrder, CommonCode.GetBlockIdSubBlockIdsMap(block.BlockId));
        }

        private static TextToSpeech CreateTextToSpeech(BlockV2 block)
        {
            // PhraseProperties is the first sub-block's own list instance, so callers must have
            // combined the sub-blocks first.
            return new TextToSpeech
            {
                WorkspaceId = CurrentContext.Get().Session.WorkspaceId,
                VoiceId = block.Voice.VoiceId,
                Language = block.Voice.Language,
                Gender = block.Voice.Gender,
                VoiceName = block.Voice.VoiceName,
                Style = block.Style,
                Rate = block.Rate,
                Pitch = block.Pitch,
                PhraseProperties = block.SubBlocks[0].PhrasePropertiesList
            };
        }

        /// <summary>
        /// The block's rendered audio from the voice cache, downloaded and stored there if absent.
        /// </summary>
        private static async Task<byte[]> GetBlockAudio(BlockV2 block)
        {
            Soldevik.Globals.LOG_FUNCTION();
            Soldevik.Globals globals = CurrentContext.Get();
            SubBlockV2 subBlock = block.SubBlocks[0];
            byte[] audio = null;
            // The cache is keyed by block id and sub-block id, so a new sub-block id after a merge
            // or refetch misses the cache.
            if (globals.VoiceCache.IsVoiceDataAvailable(block.BlockId, subBlock.SubBlockId))
            {
                globals.VoiceCache.Retrieve(block.BlockId, subBlock.SubBlockId, ref audio);
                return audio;
            }
            HttpResponse response = await APIHelper.GetAudioDataAsync(subBlock.AudioUrl);
            // On failure the error is handled here and null is returned; callers just stop.
            if (HttpStatusCode.OK != response.StatusCode)
            {
                CommonCode.HandleHttpErrors(response);
                return null;
            }
            audio = response.RawBytes;
            // The downloaded bytes are stored, so later plays and adds skip the download.
            globals.VoiceCache.Store(block.BlockId, subBlock.SubBlockId, ref audio);
            return audio;
        }

        /// <summary>
        /// Each playback has its own player: NAudio posts PlaybackStopped later, through the UI
        /// queue, so a stopped player's event must not touch the playback that followed it.
        /// </summary>
        private async Task PlayBlock(BlockControl blockControl)
        {
            Soldevik.Globals.LOG_FUNCTION();
            byte[] audio = await GetBlockAudio(GetBlock(blockControl));
            if (audio == null)
            {
                return;
            }
            // The old player is stopped before the new one is created; its PlaybackStopped arrives
            // later with a sender that is no longer WavOutEvent, so that player is only disposed.
            StopPlayback();
            WavOutEvent = new WaveOutEvent();
            WavOutEvent.PlaybackStopped += WavOutEvent_PlaybackStopped;
            WavOutEvent.Init(CreateWaveProvider(audio));
            // PlayingBlock is set before Play, so a StopPlayback triggered by this player's end
            // finds the right block.
            PlayingBlock = blockControl;
            blockControl.MediaState = MediaStateEnum.PLAYING;
            WavOutEvent.Play();
        }

        /// <summary>
        /// The playing block is RENDERED again at once, not when its player reports the stop.
        /// </summary>
        private void StopPlayback()
        {
            Soldevik.Globals.LOG_FUNCTION();
            // Only a block still in PLAYING is set back to RENDERED; a state set meanwhile, such
            // as NOT_RENDERED after a settings change, is kept.
            if (PlayingBlock != null && PlayingBlock.MediaState == MediaStateEnum.PLAYING)
            {
                PlayingBlock.MediaState = MediaStateEnum.RENDERED;
            }
            PlayingBlock = null;
            // Stop is called only on a player that has not stopped yet; WavOutEvent itself stays
            // assigned.
            if (WavOutEvent != null && WavOutEvent.PlaybackState != PlaybackState.Stopped)
            {
                WavOutEvent.Stop();
            }
        }

        /// <summary>
        /// Only the current player's end (the audio ran out) ends its block's playback; a player
        /// that StopPlayback already stopped is only disposed.
        /// </summary>
        private void WavOutEvent_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // The event may be raised off the UI thread; Invoke moves the state change and
            // disposal onto it.
            Dispatcher.Invoke(() =>
            {
                // When sender is still the current player, StopPlayback runs again. After a
                // natural end it returns the block to RENDERED; after an earlier StopPlayback it
                // finds PlayingBlock null and the player stopped, so it changes nothing.
                if (sender == WavOutEvent)
                {
                    StopPlayback();
                }
                ((WaveOutEvent)sender).Dispose();
            });
        }
        #endregion

        #region helpers
        /// <summary>
        /// A reader for WAV or MP3 bytes, told apart by their leading bytes.
        /// </summary>
        internal static IWaveProvider CreateWaveProvider(byte[] audio)
        {
            // The reader wraps the byte array in a stream; MP3 is assumed whenever the bytes are
            // not recognized as WAV.
            MemoryStream memoryStream = new MemoryStream(audio);
            return CustomPronunciationDialog.IdentifyAudioFormat(audio) == AudioFormat.WAV
                ? new WaveFileReader(memoryStream)
                : new Mp3FileReader(memoryStream);
        }

        internal static void MarkNotRendered(BlockControl blockControl)
        {
            // Every sub-block and the block itself reset, so Generate renders instead of playing.
            foreach (SubBlockControl subBlockControl in blockControl.StackPanelBlock.Children)
            {
                subBlockControl.MediaState = MediaStateEnum.NOT_RENDERED;
            }
            blockControl.MediaState = MediaStateEnum.NOT_RENDERED;
        }

        /// <summary>
        /// Replaces each whole-word, any-case occurrence of a pronunciation's word in the plain
        /// phrases with a pronunciation phrase; other phrases are kept as they are.
        /// </summary>
        private static List<PhraseProperty> ApplyPronunciations(List<PhraseProperty> phrases, List<Pronunciation> pronunciations)
        {
            // With no pronunciations the same list instance is returned unchanged.
            if (pronunciations == null || pronunciations.Count == 0)
            {
                return phrases;
            }
            // An alternation of escaped words between \b word boundaries, ignoring case. For the
            // words "SQL" and "Azure", the text "use sql on azure today" gives plain "use",
            // pronunciation "sql", plain "on", pronunciation "azure", and plain "today".
            Regex words = new Regex(@"\b(" + string.Join("|", pronunciations.Select(p => Regex.Escape(p.Word))) + @")\b", RegexOptions.IgnoreCase);
            var result = new List<PhraseProperty>();
            foreach (PhraseProperty phrase in phrases)
            {
                // Phrases that are not plain text, such as existing pronunciations, and empty
                // texts pass through untouched.
                if (!PronunciationHelper.IsThisNormalText(phrase) || string.IsNullOrEmpty(phrase.Text))
                {
                    result.Add(phrase);
                    continue;
                }
                int position = 0;
                foreach (Match match in words.Matches(phrase.Text))
                {
                    AddPlainText(result, phrase.Text.Substring(position, match.Index - position));
                    // The matched text is looked up again ignoring case; when two entries share a
                    // word, the first in the list supplies Alt and SayAs.
                    Pronunciation pronunciation = pronunciations.First(p => string.Equals(p.Word, match.Value, StringComparison.OrdinalIgnoreCase));
                    result.Add(new PhraseProperty { Text = match.Value, Alt = pronunciation.Alternate, SayAs = pronunciation.SayAs });
                    // position moves past the match, so the next gap, or the tail after the loop,
                    // starts after it.
                    position = match.Index + match.Length;
                }
                AddPlainText(result, phrase.Text.Substring(position));
            }
            return result;
        }

        private static void AddPlainText(List<PhraseProperty> phrases, string text)
        {
            // Pieces that are only whitespace are dropped and the rest are trimmed, so the spaces
            // around a matched word are not kept in the phrases.
            if (!string.IsNullOrWhiteSpace(text))
            {
                phrases.Add(new PhraseProperty { Text = text.Trim() });
            }
        }

        /// <summary>
        /// Sends one sync body with the syncing indicator shown while it runs.
        /// </summary>
        private async Task Sync(Func<string, Task<HttpResponse>> syncCall, object body)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // Web defaults give camelCase names; the indicator shows from before the call until
            // StopSyncingState, which also handles a non-OK response.
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            StartSyncingState();
            HttpResponse response = await syncCall(JsonSerializer.Serialize(body, options));
            StopSyncingState(response);
        }

        /// <summary>
        /// Fire-and-forget analytics post, as BlockControl does them.
        /// </summary>
        internal static void PostMixPanelEvent(MixPanelRequest mixPanelRequest)
        {
            // Serialization runs on the caller's thread; the post runs on the thread pool and its
            // result is never awaited.
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            var jsonString = JsonSerializer.Serialize(mixPanelRequest, options);
            _ = Task.Run(() => APIHelper.PostMixPanelEventsAsync(jsonString));
        }

        /// <summary>
        /// Shows a dialog modal to the PowerPoint window, over a dimmed background.
        /// </summary>
        internal static bool? ShowDialogOverPowerPoint(Window dialog)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // The owner is PowerPoint's active window handle, so the dialog is modal to that
            // window and stays above it.
            WindowInteropHelper helper = new WindowInteropHelper(dialog)
            {
                Owner = (IntPtr)Globals.ThisAddIn.Application.ActiveWindow.HWND
            };
            DialogBackGround dialogBackGround = new DialogBackGround();
            // ShowDialog blocks until the dialog closes; the dimmed background is shown just
            // before it and closed right after it.
            dialogBackGround.Show();
            bool? result = dialog.ShowDialog();
            dialogBackGround.Close();
            return result;
        }

        /// <summary>
        /// The trial check: a workspace without the plug-in and past its trial may not generate,
        /// add to slides or export; the upgrade (or, for enterprise, contact-us) dialog opens instead.
        /// </summary>
        private static bool IsPluginBlocked()
        {
            Soldevik.Globals.LOG_FUNCTION();
            Soldevik.Globals globals = CurrentContext.Get();
            // Either an enabled plug-in or an ongoing trial is enough to allow the action.
            if (globals.PowerPointEnabled || globals.IsFreeTrialOngoing)
            {
                return false;
            }
            Log.Warning("PowerPoint plug-in is not enabled for this workspace");
            // Enterprise workspaces get the contact-us dialog and the others get the upgrade
            // dialog; its result is ignored and the action is always blocked.
            ShowDialogOverPowerPoint(globals.EnterpriseWorkspace ? (Window)new ContactUsEnterpriseCustomers() : new UpgradeYourPlanDialog());
            return true;
        }
        #endregion
    }
}
