/*
 * Backs a WPF block control whose XAML binds to its own properties, because DataContext is the
 * control itself. It finds its model block by parsing a block id from its Name and looking it up
 * in the shared Soldevik.CurrentContext project. The pitch and speed popups write slider values
 * into the model block, reset every child SubBlockControl in StackPanelBlock to NOT_RENDERED and
 * sync the block's properties to the server. Render sends one render request, then polls its
 * status until each requested sub-block reports a result for the matching render version, updating
 * the model and the MediaState of the child controls and the block on the UI thread. Setting
 * MediaState redraws the generate button and can pull a RENDERED block back down when a child is
 * not rendered. Buttons whose work lies outside the control only raise events, and the popups
 * attach their inner handlers when they open and detach them when they close.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace melvebex.Components
{
    /// <summary>
    /// Interaction logic for BlockControl.xaml
    /// </summary>
    public partial class BlockControl : UserControl, INotifyPropertyChanged
    {
        #region fields / properties
        /// <summary>
        /// Backing field for MediaState. It is written only through the property, so every write
        /// also redraws the generate button.
        /// </summary>
        private Soldevik.MediaStateEnum _mediaState;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name when no argument is given. The setters here
        /// pass nameof explicitly, so either form reports the same property.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// MediaState raises no PropertyChanged. Its setter redraws the generate button instead,
        /// and that redraw can assign MediaState again. So a read right after a set may return
        /// another state: setting RENDERED while one child is NOT_RENDERED reads back as
        /// NOT_RENDERED.
        /// </summary>
        public Soldevik.MediaStateEnum MediaState
        {
            get
            {
                return _mediaState;
            }
            set
            {
                // The field is stored before the redraw because UpdateButtonGenerateContent
                // switches on this.MediaState, not on its argument.
                _mediaState = value;
                UpdateButtonGenerateContent(_mediaState);
            }
        }

        private string buttonGenerateToolTipText;

        public string ButtonGenerateToolTipText
        {
            get
            {
                return buttonGenerateToolTipText;
            }
            set
            {
                // The same-value check, repeated in the setters below that compare, skips the
                // notification when nothing changed, so bindings are not refreshed for equal
                // values.
                if (value != buttonGenerateToolTipText)
                {
                    buttonGenerateToolTipText = value;
                    OnPropertyChanged(nameof(ButtonGenerateToolTipText));
                }
            }
        }

        private int speedValue;

        public int SpeedValue
        {
            get
            {
                return speedValue;
            }
            set
            {
                if (value != speedValue)
                {
                    speedValue = value;
                    OnPropertyChanged(nameof(SpeedValue));
                }
            }
        }

        private int slideNumber;

        public int SlideNumber
        {
            get
            {
                return slideNumber;
            }
            set
            {
                if (value != slideNumber)
                {
                    slideNumber = value;
                    OnPropertyChanged(nameof(SlideNumber));
                }
            }
        }

        private int pitchValue;

        public int PitchValue
        {
            get
            {
                return pitchValue;
            }
            set
            {
                if (value != pitchValue)
                {
                    pitchValue = value;
                    OnPropertyChanged(nameof(PitchValue));
                }
            }
        }

        private string avatar;

        public string Avatar
        {
            get
            {
                return avatar;
            }
            set
            {
                if (value != avatar)
                {
                    avatar = value;
                    OnPropertyChanged(nameof(Avatar));
                }
            }
        }

        private string voiceName;

        public string VoiceName
        {
            get
            {
                return voiceName;
            }
            set
            {
                if (value != voiceName)
                {
                    voiceName = value;
                    OnPropertyChanged(nameof(VoiceName));
                }
            }
        }

        private Brush borderColor;

        public Brush BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                // Unlike most setters here, BorderColor and VoicePanel notify on every assignment,
                // even when the value is equal.
                borderColor = value;
                OnPropertyChanged(nameof(BorderColor));
            }
        }

        private Visibility voicePanel;

        public Visibility VoicePanel
        {
            get
            {
                return voicePanel;
            }
            set
            {
                voicePanel = value;
                OnPropertyChanged(nameof(VoicePanel));
            }
        }

        private string addToSlideText;

        public string AddToSlideText
        {
            get
            {
                return addToSlideText;
            }
            set
            {
                if (value != addToSlideText)
                {
                    addToSlideText = value;
                    OnPropertyChanged(nameof(AddToSlideText));
                }
            }
        }

        private bool addToSlideIsEnabled;

        public bool AddToSlideIsEnabled
        {
            get
            {
                return addToSlideIsEnabled;
            }
            set
            {
                if (value != addToSlideIsEnabled)
                {
                    addToSlideIsEnabled = value;
                    OnPropertyChanged(nameof(AddToSlideIsEnabled));
                }
            }
        }

        /// <summary>
        /// Compared in AddPause with the third item parsed from each child's Name. When no child
        /// matches, no pause is inserted.
        /// </summary>
        public string ActiveSubBlock { get; set; }
        /// <summary>
        /// Keyed by the first key of the map passed to Render. An entry exists only while that
        /// Render call runs: its finally block disposes and removes it, and Unloaded cancels
        /// whatever is still present.
        /// </summary>
        private Dictionary<string, System.Threading.CancellationTokenSource> CancellationTokenSourceList { get; set; }

        /// <summary>
        /// These events are raised with this control as sender, so a subscriber can tell which
        /// block was acted on. The click handlers below only forward to them.
        /// </summary>
        public event EventHandler ButtonFetchSpeakerNotesClick;
        public event EventHandler ButtonVoiceNameClick;
        public event EventHandler ButtonApplySettingsToAllBlocksClick;
        public event EventHandler ButtonDeleteClick;
        public event EventHandler GridPreviewMouseLeftButtonUp;
        public event EventHandler ButtonGenerateClick;
        public event EventHandler ButtonAddToSlideClick;

        public string VoiceStyle { get; set; }
        #endregion

        public BlockControl()
        {
            InitializeComponent();
            // Makes the XAML bindings resolve against this class's properties, such as
            // BorderColor, VoicePanel and the add-to-slide text and state.
            DataContext = this;

            // Runs after InitializeComponent, so ButtonGenerate is already assigned, the null
            // guard in UpdateButtonGenerateContent passes and the initial generate icon is drawn.
            MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
            // The dictionary must exist before any Render call or unload, since both index into
            // it.
            CancellationTokenSourceList = new Dictionary<string, System.Threading.CancellationTokenSource>();

            // The LightGray4 brush must be reachable as a resource from this control, because
            // FindResource throws when the key is missing.
            BorderColor = (SolidColorBrush)FindResource("LightGray4");
            VoicePanel = System.Windows.Visibility.Collapsed;
            VoiceStyle = "";
            AddToSlideText = "Add to slide";
            AddToSlideIsEnabled = true;
            // On unload, the token of every render still in progress is cancelled.
            Unloaded += BlockControl_Unloaded;
        }

        private void BlockControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Each token was passed to APIHelper calls inside Render. When those end in
            // OperationCanceledException, Render logs it and its finally block disposes and
            // removes the source.
            foreach (var cancellationTokenSource in CancellationTokenSourceList.Values)
            {
                cancellationTokenSource.Cancel();
            }
        }

        #region UI Events
        private void ButtonMore_Click(object sender, RoutedEventArgs e)
        {
            // Opens the more-options popup. The three option handlers below close it again after
            // raising their event.
            PopupMoreOptions.IsOpen = true;
        }

        private void ButtonVoiceName_Click(object sender, RoutedEventArgs e)
        {
            this.ButtonVoiceNameClick?.Invoke(this, e);
        }

        private void PopupPitch_Opened(object sender, EventArgs e)
        {
            // Reports the start of a pitch change with the block's voice and style, then
            // subscribes to slider updates. The block with the parsed id must exist in the
            // project, or block.Voice throws a NullReferenceException.
            var globals = Soldevik.CurrentContext.Get();
            (var projectId, var blockId) = Soldevik.CommonCode.ExtractBlockControlIds(this.Name);
            var block = globals.Project.Blocks.Find(f => f.BlockId == blockId);

            var mixPanelHelper = new Soldevik.MixPanelHelper();
            var mixPanelRequest = mixPanelHelper.CreateEventForPitchChangeStart(block.Voice, block.Style);
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            var jsonString = JsonSerializer.Serialize(mixPanelRequest, options);

            // The event is posted on a pool thread and the task is discarded, so its result and
            // any exception are not observed here.
            _ = Task.Run(() => Soldevik.APIHelper.PostMixPanelEventsAsync(jsonString));

            // Paired with the removal in PopupPitch_Closed. Each open adds one subscription and
            // each close removes it, so slider changes reach UpdatePitch only while the popup is
            // open and only once per change.
            this.SliderPopupContentPitch.ValueUpdated += this.SliderPopupContentPitch_ValueUpdated;
        }

        /// <summary>
        /// async void because it is an event handler. An exception from UpdatePitch has no caller
        /// to return to.
        /// </summary>
        private async void SliderPopupContentPitch_ValueUpdated()
        {
            await this.UpdatePitch();
        }

        private void PopupPitch_Closed(object sender, EventArgs e)
        {
            var globals = Soldevik.CurrentContext.Get();
            (var projectId, var blockId) = Soldevik.CommonCode.ExtractBlockControlIds(this.Name);
            var block = globals.Project.Blocks.Find(f => f.BlockId == blockId);

            var mixPanelHelper = new Soldevik.MixPanelHelper();
            // The success event carries PitchValue as it stands at close, which is the last value
            // UpdatePitch stored.
            var mixPanelRequest = mixPanelHelper.CreateEventForPitchChangeSuccess(block.Voice, block.Style, this.PitchValue.ToString());
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            var jsonString = JsonSerializer.Serialize(mixPanelRequest, options);

            _ = Task.Run(() => Soldevik.APIHelper.PostMixPanelEventsAsync(jsonString));

            this.SliderPopupContentPitch.ValueUpdated -= this.SliderPopupContentPitch_ValueUpdated;
        }

        private async Task UpdatePitch()
        {
            // The slider value goes both into the bound property and into the model block. The
            // next ToggleButtonPitch_Click then seeds the slider with it.
            this.PitchValue = (int)this.SliderPopupContentPitch.SliderValue;

            (var projectId, var blockId) = Soldevik.CommonCode.ExtractBlockControlIds(this.Name);
            var globals = Soldevik.CurrentContext.Get();

            var block = globals.Project.Blocks.Find(f => f.BlockId == blockId);
            block.Pitch = this.PitchValue;

            var blockProperties = Soldevik.CommonCode.CreateBlockProperties(block);

            // The sync payload maps this block's id to its full properties and is serialized with
            // web defaults, which use camelCase property names.
            var blockPropertiesMap = new Dictionary<string, Soldevik.BlockProperties>();
            blockPropertiesMap.Add(blockId, blockProperties);

            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            var jsonString = JsonSerializer.Serialize(blockPropertiesMap, options);

            // Each child of StackPanelBlock must be a SubBlockControl, because the foreach cast
            // throws InvalidCastException otherwise. A new pitch makes existing audio stale, so
            // all sub-blocks and the block return to NOT_RENDERED before the sync.
            foreach (SubBlockControl subBlockControl in StackPanelBlock.Children)
            {
                subBlockControl.MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
            }
            this.MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
            // StartSyncingState and StopSyncingState bracket the awaited request. StopSyncingState
            // receives the response so it can report the outcome.
            globals.TaskPaneControl.StartSyncingState();
            Soldevik.HttpResponse httpResponse = await Soldevik.APIHelper.SyncBlockProperties(jsonString);
            globals.TaskPaneControl.StopSyncingState(httpResponse);
        }

        private void PopupSpeed_Opened(object sender, EventArgs e)
        {
            // Same as PopupPitch_Opened but reports a speed-change start. The block must exist for
            // the same reason.
            var globals = Soldevik.CurrentContext.Get();
            (var projectId, var blockId) = Soldevik.CommonCode.ExtractBlockControlIds(this.Name);
            var block = globals.Project.Blocks.Find(f => f.BlockId == blockId);

            var mixPanelHelper = new Soldevik.MixPanelHelper();
            var mixPanelRequest = mixPanelHelper.CreateEventForSpeedStart(block.Voice, block.Style);
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            var jsonString = JsonSerializer.Serialize(mixPanelRequest, options);

            _ = Task.Run(() => Soldevik.APIHelper.PostMixPanelEventsAsync(jsonString));

            // Paired with the removal in PopupSpeed_Closed, which limits updates to one per change
            // while the popup is open.
            this.SliderPopupContentSpeed.ValueUpdated += this.SliderPopupContentSpeed_ValueUpdated;
        }

        private async void SliderPopupContentSpeed_ValueUpdated()
        {
            await this.UpdateSpeed();
        }

        private void PopupSpeed_Closed(object sender, EventArgs e)
        {
            var globals = Soldevik.CurrentContext.Get();
            (var projectId, var blockId) = Soldevik.CommonCode.ExtractBlockControlIds(this.Name);
            var block = globals.Project.Blocks.Find(f => f.BlockId == blockId);

            var mixPanelHelper = new Soldevik.MixPanelHelper();
            // Reports the speed in effect at close, which is the last value UpdateSpeed stored.
            var mixPanelRequest = mixPanelHelper.CreateEventForSpeedSuccess(block.Voice, block.Style, this.SpeedValue.ToString());
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            var jsonString = JsonSerializer.Serialize(mixPanelRequest, options);

            _ = Task.Run(() => Soldevik.APIHelper.PostMixPanelEventsAsync(jsonString));

            this.SliderPopupContentSpeed.ValueUpdated -= this.SliderPopupContentSpeed_ValueUpdated;
        }

        private async Task UpdateSpeed()
        {
            // Mirrors UpdatePitch but writes the model's Rate. All children and the block are
            // reset and synced in the same order.
            this.SpeedValue = (int)this.SliderPopupContentSpeed.SliderValue;

            (var projectId, var blockId) = Soldevik.CommonCode.ExtractBlockControlIds(this.Name);
            var globals = Soldevik.CurrentContext.Get();

            var block = globals.Project.Blocks.Find(f => f.BlockId == blockId);
            block.Rate = this.SpeedValue;

            var blockProperties = Soldevik.CommonCode.CreateBlockProperties(block);

            var blockPropertiesMap = new Dictionary<string, Soldevik.BlockProperties>();
            blockPropertiesMap.Add(blockId, blockProperties);

            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            var jsonString = JsonSerializer.Serialize(blockPropertiesMap, options);

            foreach (SubBlockControl subBlockControl in StackPanelBlock.Children)
            {
                subBlockControl.MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
            }
            this.MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
            globals.TaskPaneControl.StartSyncingState();
            Soldevik.HttpResponse httpResponse = await Soldevik.APIHelper.SyncBlockProperties(jsonString);
            globals.TaskPaneControl.StopSyncingState(httpResponse);
        }

        private void ToggleButtonPitch_Click(object sender, RoutedEventArgs e)
        {
            // Seeds the slider with the stored pitch so the popup shows the block's current value
            // rather than the slider's last position.
            this.SliderPopupContentPitch.SliderValue = this.PitchValue;
        }

        private void ToggleButtonSpeed_Click(object sender, RoutedEventArgs e)
        {
            // Seeds the speed slider with the stored SpeedValue for the same reason.
            this.SliderPopupContentSpeed.SliderValue = this.SpeedValue;
        }

        private void ButtonFetchSpeakerNotes_Click(object sender, RoutedEventArgs e)
        {
            this.ButtonFetchSpeakerNotesClick?.Invoke(this, e);
            // The popup is closed after the event's handlers have returned.
            this.PopupMoreOptions.IsOpen = false;
        }

        private void ButtonApplySettingsToAllBlocks_Click(object sender, RoutedEventArgs e)
        {
            this.ButtonApplySettingsToAllBlocksClick?.Invoke(this, e);
            this.PopupMoreOptions.IsOpen = false;
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            this.ButtonDeleteClick?.Invoke(this, e);
            this.PopupMoreOptions.IsOpen = false;
        }

        private void ButtonGenerate_Click(object sender, RoutedEventArgs e)
        {
            this.ButtonGenerateClick?.Invoke(this, e);
        }

        private void ButtonAddToSlide_Click(object sender, RoutedEventArgs e)
        {
            this.ButtonAddToSlideClick?.Invoke(this, e);
        }

        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.GridPreviewMouseLeftButtonUp?.Invoke(this, e);
        }

        #endregion

        #region render
        // renderPropertiesMap 1 - Since we are combining all subblocks in a block now
        // and converting them into one subblock, there must always be 1 entry in this map
        public async Task<bool> Render(Soldevik.TextToSpeech textToSpeech, Dictionary<string, Soldevik.RenderProperties> renderPropertiesMap)
        {
            // Returns false when the initial request is not OK, when its body's ResponseCode is
            // not SUCCESS, when a status poll is not OK, or when any sub-block settles with a
            // status other than DONE. Otherwise renderSuccess stays true.
            bool renderSuccess = true;
            var globals = Soldevik.CurrentContext.Get();
            string blockId = "";
            // Name is a WPF dependency property that can only be read on the control's thread, so
            // it is read through the Dispatcher. Dispatcher.Invoke runs inline when the caller is
            // already on that thread.
            this.Dispatcher.Invoke(() =>
            {
                (var projectId, var controlBlockId) = Soldevik.CommonCode.ExtractBlockControlIds(this.Name);
                blockId = controlBlockId;
            });
            try
            {
                var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                var renderPropertiesJsonString = JsonSerializer.Serialize(renderPropertiesMap, options);

                // The map must have at least one entry, since ElementAt(0) throws on an empty map.
                // Its first key must not already be in the list, since Dictionary.Add throws on
                // duplicates.
                CancellationTokenSourceList.Add(renderPropertiesMap.Keys.ElementAt(0), new System.Threading.CancellationTokenSource());
                var renderSubBlocksHttpResponse = await Soldevik.APIHelper.RenderSubBlocks(renderPropertiesJsonString, CancellationTokenSourceList[renderPropertiesMap.Keys.ElementAt(0)].Token);

                // Any non-OK status for the render request goes to the outer else, which logs it,
                // hands it to HandleHttpErrors and resets every child and the block to
                // NOT_RENDERED.
                if (System.Net.HttpStatusCode.OK == renderSubBlocksHttpResponse.StatusCode)
                {
                    // An OK HTTP status alone is not enough; the body's ResponseCode must also be
                    // SUCCESS before polling starts.
                    Soldevik.CommonBaseResponse logResponse = JsonSerializer.Deserialize<Soldevik.CommonBaseResponse>(renderSubBlocksHttpResponse.Content, options);
                    // A non-success response code fails the call without polling. Return inside try
                    // still runs finally, which releases the token source.
                    if (logResponse.ResponseCode != Soldevik.ResponseCode.SUCCESS)
                    {
                        Soldevik.CommonCode.HandleHttpErrors(renderSubBlocksHttpResponse);
                        renderSuccess = false;
                        this.Dispatcher.Invoke(() => TaskPaneControl.MarkNotRendered(this));
                        return renderSuccess;
                    }

                    // The status request lists exactly the sub-block ids that were sent for
                    // rendering, and the same JSON is resent on every poll.
                    var subBlockIdsToRenderList = new List<string>(renderPropertiesMap.Keys.ToList());
                    var renderSubBlocksStatusJsonString = JsonSerializer.Serialize(subBlockIdsToRenderList, options);

                    // pendingSubBlockIds is what the current poll checks. doneSubBlockIds, despite
                    // its name, holds the ids still waiting, and an id leaves it once its status
                    // for the requested RenderVersion has settled, DONE or not. Example with key
                    // a: the first poll returns a at an older version, so a stays; the second
                    // returns a at the requested version with DONE, so a is removed, the count is
                    // 0 and polling stops.
                    var pendingSubBlockIds = new List<string>(subBlockIdsToRenderList);
                    var doneSubBlockIds = new List<string>(subBlockIdsToRenderList);
                    Soldevik.GroupedSubBlockRenderResponse groupedRenderSubBlockResponse = null;
                    do
                    {
                        renderSubBlocksHttpResponse = await Soldevik.APIHelper.RenderSubBlocksStatus(renderSubBlocksStatusJsonString, CancellationTokenSourceList[renderPropertiesMap.Keys.ElementAt(0)].Token);

                        if (System.Net.HttpStatusCode.OK == renderSubBlocksHttpResponse.StatusCode)
                        {
                            groupedRenderSubBlockResponse = JsonSerializer.Deserialize<Soldevik.GroupedSubBlockRenderResponse>(renderSubBlocksHttpResponse.Content, options);
                            // ToList iterates over a snapshot. After the first pass,
                            // pendingSubBlockIds and doneSubBlockIds are the same list, and the
                            // Remove below would otherwise change the collection being enumerated.
                            foreach (string pendingSubBlockId in pendingSubBlockIds.ToList())
                            {
                                // The status response must contain every pending id, or the
                                // dictionary indexer throws KeyNotFoundException.
                                var subBlockRenderResponse = groupedRenderSubBlockResponse.SubBlocks[pendingSubBlockId];
                                // A status carrying another render version is ignored, so the id
                                // stays pending and the next poll asks again.
                                if (renderPropertiesMap[pendingSubBlockId].RenderVersion == subBlockRenderResponse.RenderVersion)
                                {
                                    if (Soldevik.RenderStatus.DONE == subBlockRenderResponse.RenderStatus)
                                    {
                                        // Uses the blockId captured on the UI thread. Both the
                                        // block and the sub-block must exist in the project model.
                                        var block = globals.Project.Blocks.Find(f => f.BlockId == blockId);
                                        var subBlock = block.SubBlocks.Find(f => f.SubBlockId == pendingSubBlockId);

                                        Serilog.Log.Information("Render Done");
                                        Serilog.Log.Verbose(subBlockRenderResponse.AudioUrl);
                                        // The model takes the rendered result and is flagged as
                                        // not needing rendering before any control is touched.
                                        subBlock.Update(subBlockRenderResponse);
                                        subBlock.NeedsRendering = false;
                                        // Control changes go through the Dispatcher. Only the
                                        // first child whose Name contains the id is updated, and
                                        // its cached voice entry is deleted.
                                        this.Dispatcher.Invoke(() =>
                                        {
                                            foreach (SubBlockControl subBlockControl in StackPanelBlock.Children)
                                            {
                                                if (subBlockControl.Name.Contains(pendingSubBlockId))
                                                {
                                                    globals.VoiceCache.Delete(blockId, pendingSubBlockId);
                                                    subBlockControl.MediaState = Soldevik.MediaStateEnum.RENDERED;
                                                    break;
                                                }
                                            }
                                            // Setting RENDERED runs UpdateButtonGenerateContent,
                                            // which pulls the block back to NOT_RENDERED or
                                            // RENDERING if any child is still in that state. With
                                            // several children, the block stays RENDERED only once
                                            // none of them is.
                                            this.MediaState = Soldevik.MediaStateEnum.RENDERED;
                                        });
                                    }
                                    else
                                    {
                                        Serilog.Log.Warning(string.Format("Render failed with status = {0}", subBlockRenderResponse.RenderStatus));
                                        renderSuccess = false;
                                        // A non-DONE status for the current version shows a toast,
                                        // resets the matching child and the block to NOT_RENDERED
                                        // and still removes the id below, so a failed sub-block is
                                        // not polled again.
                                        HandleStatusNotDone(groupedRenderSubBlockResponse.SubBlocks[pendingSubBlockId]);
                                        this.Dispatcher.Invoke(() =>
                                        {
                                            foreach (SubBlockControl subBlockControl in StackPanelBlock.Children)
                                            {
                                                if (subBlockControl.Name.Contains(pendingSubBlockId))
                                                {
                                                    subBlockControl.MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
                                                    break;
                                                }
                                            }
                                            this.MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
                                        });
                                    }
                                    doneSubBlockIds.Remove(pendingSubBlockId);
                                }
                            }
                            // From here on, both names refer to the same list.
                            pendingSubBlockIds = doneSubBlockIds;

                            // No ids left means every requested sub-block has settled. The
                            // generate-audio event is posted even when some failed and
                            // renderSuccess is false.
                            if (doneSubBlockIds.Count == 0)
                            {
                                var mixPanelHelper = new Soldevik.MixPanelHelper();
                                var mixPanelRequest = mixPanelHelper.CreateEventForGenerateAudioBlock(textToSpeech);
                                // The status JSON variable is reused for the event payload. The
                                // lambda captures the variable, and the break that follows means
                                // it is not reassigned afterwards.
                                renderSubBlocksStatusJsonString = JsonSerializer.Serialize(mixPanelRequest, options);
                                _ = Task.Run(() => Soldevik.APIHelper.PostMixPanelEventsAsync(renderSubBlocksStatusJsonString));

                                break;
                            }
                        }
                        else
                        {
                            // A failed status poll resets every child and the block to
                            // NOT_RENDERED and leaves the loop with renderSuccess false.
                            Serilog.Log.Error(string.Format("RenderSubBlocksStatus failed with error = {0}", renderSubBlocksHttpResponse.StatusCode));
                            Soldevik.CommonCode.HandleHttpErrors(renderSubBlocksHttpResponse);
                            renderSuccess = false;
                            this.Dispatcher.Invoke(() =>
                            {
                                foreach (SubBlockControl subBlockControl in StackPanelBlock.Children)
                                {
                                    subBlockControl.MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
                                }
                                this.MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
                            });
                            break;
                        }
                    } while (System.Net.HttpStatusCode.OK == renderSubBlocksHttpResponse.StatusCode);
                }
                else
                {
                    Serilog.Log.Error(string.Format("RenderSubBlocks failed with error = {0}", renderSubBlocksHttpResponse.StatusCode));
                    Soldevik.CommonCode.HandleHttpErrors(renderSubBlocksHttpResponse);
                    renderSuccess = false;
                    this.Dispatcher.Invoke(() =>
                    {
                        foreach (SubBlockControl subBlockControl in StackPanelBlock.Children)
                        {
                            subBlockControl.MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
                        }
                        this.MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
                    });
                }
            }
            catch (OperationCanceledException e)
            {
                // A cancellation is only logged. renderSuccess keeps its value, so a cancelled
                // render returns true unless a failure was already recorded.
                Serilog.Log.Information(e.Message);
            }
            finally
            {
                // Runs on every exit, including the early return and any exception, and removes
                // the entry so the same key can be used by a later Render. The ?. only guards
                // against a null value; the indexer still requires the key to be present.
                CancellationTokenSourceList[renderPropertiesMap.Keys.ElementAt(0)]?.Dispose();
                CancellationTokenSourceList.Remove(renderPropertiesMap.Keys.ElementAt(0));
            }

            return renderSuccess;
        }

        private void HandleStatusNotDone(Soldevik.SubBlockRenderResponse subBlockRenderResponse)
        {
            // Only FAILED statuses are told apart, by exact, case-sensitive comparison of
            // RenderFailureReason. An unknown reason and any other non-DONE status both get the
            // generic retry toast and log line.
            Soldevik.Globals globals = Soldevik.CurrentContext.Get();
            if (Soldevik.RenderStatus.FAILED == subBlockRenderResponse.RenderStatus)
            {
                if (subBlockRenderResponse.RenderFailureReason == "PROFANITY_LIKELY")
                {
                    globals.ToastMessage(Soldevik.ToastMessageLoggingStates.WARN, "Some blocks in this project contain inappropriate language. Change the script or submit for content review");
                    Serilog.Log.Warning("Render failed. Found inappropriate language");
                }
                else if (subBlockRenderResponse.RenderFailureReason == "VGT_EXCEEDED_ERROR")
                {
                    globals.ToastMessage(Soldevik.ToastMessageLoggingStates.WARN, "Render failed. You have consumed your Voice Generation Time.");
                    Serilog.Log.Warning("Render failed. You have consumed your Voice Generation Time.");
                }
                else if (subBlockRenderResponse.RenderFailureReason == "INCOMPATIBLE_CHARACTER_ERROR")
                {
                    globals.ToastMessage(Soldevik.ToastMessageLoggingStates.WARN, "Render failed. Incompatible character found in text.");
                    Serilog.Log.Warning("Render failed. Incompatible character found in text.");
                }
                else if (subBlockRenderResponse.RenderFailureReason == "DECOMMISSIONED_VOICE_ERROR")
                {
                    globals.ToastMessage(Soldevik.ToastMessageLoggingStates.WARN, "This voice has been retired, please select an alternate voice");
                    Serilog.Log.Warning("This voice has been retired, please select an alternate voice");
                }
                else
                {
                    globals.ToastMessage(Soldevik.ToastMessageLoggingStates.WARN, "Render failed. Something went wrong, please try again");
                    Serilog.Log.Warning("Render failed. Something went wrong, please try again");
                }
            }
            else
            {
                globals.ToastMessage(Soldevik.ToastMessageLoggingStates.WARN, "Render failed. Something went wrong, please try again");
                Serilog.Log.Warning("Render failed. Something went wrong, please try again");
            }
        }
        #endregion

        #region methods
        private void UpdateButtonGenerateContent(Soldevik.MediaStateEnum mediaState)
        {
            // Returns early while the named button is not assigned, so setting MediaState then
            // draws nothing.
            if (ButtonGenerate == null)
            {
                return;
            }

            // Only a RENDERED block is checked against its children. The first child found
            // NOT_RENDERED or RENDERING sets the block to that state and ends the scan. That
            // assignment re-enters this method, whose inner call draws the new state; this call
            // then switches on the same updated MediaState and draws it again.
            if (this.MediaState == Soldevik.MediaStateEnum.RENDERED)
            {
                foreach (SubBlockControl subBlockControl in StackPanelBlock.Children)
                {
                    if (subBlockControl.MediaState == Soldevik.MediaStateEnum.NOT_RENDERED)
                    {
                        this.MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
                        break;
                    }
                    else if (subBlockControl.MediaState == Soldevik.MediaStateEnum.RENDERING)
                    {
                        this.MediaState = Soldevik.MediaStateEnum.RENDERING;
                        break;
                    }
                }
            }

            // Fresh content is built on every redraw. The Path is used by every state except
            // RENDERING, which shows a spinner instead.
            Path buttonContent = new Path();
            switch (this.MediaState)
            {
                // NOT_RENDERED shows the render icon with the "Generate Audio" tooltip and keeps
                // add-to-slide enabled. Each state uses its own tooltip horizontal offset.
                case Soldevik.MediaStateEnum.NOT_RENDERED:
                    buttonContent.Data = (Geometry)FindResource("BlockRenderPath");
                    buttonContent.Fill = (SolidColorBrush)FindResource("DarkGray1");
                    buttonContent.Width = 24;
                    buttonContent.Height = 24;
                    this.ButtonGenerate.Content = buttonContent;
                    this.ButtonGenerate.Cursor = Cursors.Hand;
                    this.ButtonGenerateToolTipText = "Generate Audio";
                    ToolTipService.SetHorizontalOffset(ButtonGenerate, -35);
                    AddToSlideIsEnabled = true;
                    break;
                case Soldevik.MediaStateEnum.RENDERED:
                    buttonContent.Data = (Geometry)FindResource("BlockRenderedPath");
                    buttonContent.Fill = (SolidColorBrush)FindResource("DarkGray1");
                    buttonContent.Width = 24;
                    buttonContent.Height = 24;
                    this.ButtonGenerate.Content = buttonContent;
                    this.ButtonGenerate.Cursor = Cursors.Hand;
                    this.ButtonGenerateToolTipText = "Play";
                    ToolTipService.SetHorizontalOffset(ButtonGenerate, 1);
                    AddToSlideIsEnabled = true;
                    break;
                // RENDERING alone disables add-to-slide and shows the No cursor. The other three
                // states enable add-to-slide and use the hand cursor.
                case Soldevik.MediaStateEnum.RENDERING:
                    CircularLoader circularLoader = new CircularLoader();
                    circularLoader.SpinnerColor = (SolidColorBrush)FindResource("DarkGray1");
                    circularLoader.Width = 24;
                    circularLoader.Height = 24;
                    this.ButtonGenerate.Content = circularLoader;
                    this.ButtonGenerate.Cursor = Cursors.No;
                    this.ButtonGenerateToolTipText = "Rendering";
                    ToolTipService.SetHorizontalOffset(ButtonGenerate, -22);
                    AddToSlideIsEnabled = false;
                    break;
                // PLAYING shows the pause icon at 18 by 18, smaller than the 24 by 24 used by the
                // other icons.
                case Soldevik.MediaStateEnum.PLAYING:
                    buttonContent.Data = (Geometry)FindResource("SubBlockAddPausePath");
                    buttonContent.Fill = (SolidColorBrush)FindResource("DarkGray1");
                    buttonContent.Width = 18;
                    buttonContent.Height = 18;
                    this.ButtonGenerate.Content = buttonContent;
                    this.ButtonGenerate.Cursor = Cursors.Hand;
                    this.ButtonGenerateToolTipText = "Pause";
                    ToolTipService.SetHorizontalOffset(ButtonGenerate, -7);
                    AddToSlideIsEnabled = true;
                    break;
                // Any other enum value leaves the button's content, cursor and tooltip as they
                // were.
                default:
                    break;
            }
        }
        #endregion

        #region Pause Dialog related
        private void PopupSelectPauseValue_Opened(object sender, EventArgs e)
        {
            // The six pause handlers are attached on open and detached in
            // PopupSelectPauseValue_Closed, so they fire only while the popup is open and only
            // once per click.
            SelectPauseValueContent.ButtonPauseExtraWeakClick += this.SelectPauseValueContent_ButtonPauseExtraWeakClick;
            SelectPauseValueContent.ButtonPauseWeakClick += this.SelectPauseValueContent_ButtonPauseWeakClick;
            SelectPauseValueContent.ButtonPauseMediumClick += this.SelectPauseValueContent_ButtonPauseMediumClick;
            SelectPauseValueContent.ButtonPauseStrongClick += this.SelectPauseValueContent_ButtonPauseStrongClick;
            SelectPauseValueContent.ButtonPauseExtraStrongClick += this.SelectPauseValueContent_ButtonPauseExtraStrongClick;
            SelectPauseValueContent.ButtonAddCustomPauseClick += this.SelectPauseValueContent_ButtonAddCustomPauseClick;
        }

        private void PopupSelectPauseValue_Closed(object sender, EventArgs e)
        {
            SelectPauseValueContent.ButtonPauseExtraWeakClick -= this.SelectPauseValueContent_ButtonPauseExtraWeakClick;
            SelectPauseValueContent.ButtonPauseWeakClick -= this.SelectPauseValueContent_ButtonPauseWeakClick;
            SelectPauseValueContent.ButtonPauseMediumClick -= this.SelectPauseValueContent_ButtonPauseMediumClick;
            SelectPauseValueContent.ButtonPauseStrongClick -= this.SelectPauseValueContent_ButtonPauseStrongClick;
            SelectPauseValueContent.ButtonPauseExtraStrongClick -= this.SelectPauseValueContent_ButtonPauseExtraStrongClick;
            SelectPauseValueContent.ButtonAddCustomPauseClick -= this.SelectPauseValueContent_ButtonAddCustomPauseClick;
        }

        private void SelectPauseValueContent_ButtonPauseExtraWeakClick(object sender, EventArgs e)
        {
            // The preset handlers pass a fixed constant from StringConstants as the pause text.
            this.AddPause(Soldevik.StringConstants.PAUSE_EXTRA_WEAK);
        }

        private void SelectPauseValueContent_ButtonPauseWeakClick(object sender, EventArgs e)
        {
            this.AddPause(Soldevik.StringConstants.PAUSE_WEAK);
        }

        private void SelectPauseValueContent_ButtonPauseMediumClick(object sender, EventArgs e)
        {
            this.AddPause(Soldevik.StringConstants.PAUSE_MEDIUM);
        }

        private void SelectPauseValueContent_ButtonPauseStrongClick(object sender, EventArgs e)
        {
            this.AddPause(Soldevik.StringConstants.PAUSE_STRONG);
        }

        private void SelectPauseValueContent_ButtonPauseExtraStrongClick(object sender, EventArgs e)
        {
            this.AddPause(Soldevik.StringConstants.PAUSE_EXTRA_STRONG);
        }

        private void SelectPauseValueContent_ButtonAddCustomPauseClick(object sender, EventArgs e)
        {
            // The custom pause event passes its pause text as the sender. A sender that is not a
            // string becomes null.
            var pauseType = sender as string;
            this.AddPause(pauseType);
        }

        private void AddPause(string pauseType)
        {
            // The pause popup is closed before the active sub-block is searched for, including
            // when none is found.
            this.PopupSelectPauseValue.IsOpen = false;
            SubBlockControl activeSubBlockControl = null;
            foreach (SubBlockControl subBlockControl in StackPanelBlock.Children)
            {
                // Item3 of each child's parsed name is compared with ActiveSubBlock. The first
                // match wins, and nothing is inserted when none matches.
                var subBlockControlName = Soldevik.CommonCode.ExtractSubBlockControlIds(subBlockControl.Name);
                if (subBlockControlName.Item3 == ActiveSubBlock)
                {
                    activeSubBlockControl = subBlockControl;
                    break;
                }
            }
            if (null == activeSubBlockControl)
            {
                return;
            }

            this.AddPause(pauseType, activeSubBlockControl);
        }

        private void AddPause(string pauseType, SubBlockControl subBlockControl)
        {
            // The pause is inserted as a styled TextBlock: the InlineUIContainer constructor
            // places it at the sub-block text's caret, and the TAG_PAUSE tag marks the inline as a
            // pause.
            var pauseTextBlock = new TextBlock { Text = pauseType, Style = (Style)FindResource("CustomTextBlockPauseStyle") };
            var pauseInLine = new InlineUIContainer(pauseTextBlock, subBlockControl.SubBlockText.CaretPosition);
            pauseInLine.Tag = Soldevik.StringConstants.TAG_PAUSE;

            // Moving the caret past the inserted element makes the next input land after the
            // pause, and keyboard focus returns to the sub-block text.
            subBlockControl.SubBlockText.CaretPosition = pauseInLine.ElementEnd;
            Keyboard.Focus(subBlockControl.SubBlockText);
            // The text has changed, so the block drops to NOT_RENDERED and shows the generate icon
            // again.
            this.MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;

            var mixPanelHelper = new Soldevik.MixPanelHelper();
            var mixPanelRequest = mixPanelHelper.CreateEventForPauseSuccess(pauseType);
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            var jsonString = JsonSerializer.Serialize(mixPanelRequest, options);

            _ = Task.Run(() => Soldevik.APIHelper.PostMixPanelEventsAsync(jsonString));
        }

        private void ToggleButtonAddPause_Click(object sender, RoutedEventArgs e)
        {
            // Only posts the pause-start event in the background. Insertion happens later through
            // the pause popup handlers.
            var mixPanelHelper = new Soldevik.MixPanelHelper();
            var mixPanelRequest = mixPanelHelper.CreateEventForPauseStart();
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            var jsonString = JsonSerializer.Serialize(mixPanelRequest, options);

            _ = Task.Run(() => Soldevik.APIHelper.PostMixPanelEventsAsync(jsonString));
        }
        #endregion
    }
}
