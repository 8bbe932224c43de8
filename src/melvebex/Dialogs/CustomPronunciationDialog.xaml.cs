/*
 * Lets the user give a word a custom pronunciation, either as IPA text or as an alternate spelling
 * (SayAs true), preview it, and save it. Saving goes into the shared pronunciation list held by
 * the global context, which is then synced to the server. A preview asks the server to check the
 * pronunciation, downloads the audio from the returned URL, caches it by (text, SayAs) and plays
 * it through one shared player. The preview button's Tag tracks its state, and CloseWindow stops
 * playback, clears the cache and cancels any pending preview. Analytics events are posted without
 * being awaited on load, on a successful save and on each new preview.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using melvebex.Components;
using Soldevik;
using NAudio.Wave;
using Serilog;
using Path = System.Windows.Shapes.Path;

namespace melvebex.Dialogs
{
    public partial class CustomPronunciationDialog : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so each setter below notifies its
        /// bindings without passing a string.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool applyButtonEnabled;
        /// <summary>
        /// Turned on by the text-change handlers when the edited box has text and off when it
        /// becomes empty; the equality check skips notifying when the value is unchanged.
        /// </summary>
        public bool ApplyButtonEnabled
        {
            get => applyButtonEnabled;
            set
            {
                if (value != applyButtonEnabled)
                {
                    applyButtonEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        private string ipa;
        /// <summary>
        /// Each bound property below raises PropertyChanged only on a real change, so re-assigning
        /// the same text does not refresh bindings.
        /// </summary>
        public string IPA
        {
            get => ipa;
            set
            {
                if (value != ipa)
                {
                    ipa = value;
                    OnPropertyChanged();
                }
            }
        }

        private string alternate;
        public string Alternate
        {
            get => alternate;
            set
            {
                if (value != alternate)
                {
                    alternate = value;
                    OnPropertyChanged();
                }
            }
        }

        private string defaultWord;
        public string DefaultWord
        {
            get => defaultWord;
            set
            {
                if (value != defaultWord)
                {
                    defaultWord = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True means the saved alternate is a spelling, false means it is IPA; both apply handlers
        /// overwrite it from whichever box has text.
        /// </summary>
        public bool SayAs { get; set; }
        public PronunciationStateEnum PronunciationState { get; set; }
        /// <summary>
        /// In update mode this is the alternate used to find the entry being edited; after any save
        /// it holds the newly saved alternate.
        /// </summary>
        public string ExistingAlternateWord { get; set; }
        public string VoiceId { get; set; }
        public string SubBlockId { get; set; }
        /// <summary>
        /// Becomes true only after the apply-to-project path has synced and bulk-saved.
        /// </summary>
        public bool AppliedToProject { get; set; }

        /// <summary>
        /// Non-null only while a preview request is in flight, so CloseWindow can cancel it.
        /// </summary>
        private CancellationTokenSource CTS { get; set; }
        /// <summary>
        /// Keyed by (alternate text, SayAs), so the same text previewed as IPA and as a spelling is
        /// cached as two entries.
        /// </summary>
        private Dictionary<(string, bool), byte[]> PronunciationAudio { get; set; }
        private WaveOutEvent WavOutEvent { get; set; }

        public CustomPronunciationDialog()
        {
            InitializeComponent();
            // The window binds to its own properties, such as IPA, Alternate and
            // ApplyButtonEnabled.
            DataContext = this;
            PronunciationAudio = new Dictionary<(string, bool), byte[]>();
            AppliedToProject = false;

            // One player serves every preview for the dialog's lifetime and is released when it
            // closes; PlaybackStopped puts the preview icon back to its idle state.
            WavOutEvent = new WaveOutEvent();
            WavOutEvent.PlaybackStopped += WavOutEvent_PlaybackStopped;
            Closed += (sender, e) => WavOutEvent.Dispose();

            Loaded += CustomPronunciationDialog_Loaded;
        }

        /// <summary>
        /// Shows the create-and-apply-to-project button only in create mode and posts a start event
        /// tagged create or edit.
        /// </summary>
        private void CustomPronunciationDialog_Loaded(object sender, RoutedEventArgs e)
        {
            string entryPoint = StringConstants.MPE_EDIT;
            if (PronunciationState == PronunciationStateEnum.CREATE_NEW_PRONUNCIATION)
            {
                ButtonCreateAndApplyToProject.Visibility = Visibility.Visible;
                entryPoint = StringConstants.MPE_CREATE;
            }

            // Unsubscribing means the start event is posted at most once, even if Loaded is raised
            // again.
            Loaded -= CustomPronunciationDialog_Loaded;

            MixPanelHelper mixPanelHelper = new MixPanelHelper();
            MixPanelRequest mixPanelRequest = mixPanelHelper.CreateEventForCustomPronunciationStart(entryPoint);
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            string jsonString = JsonSerializer.Serialize(mixPanelRequest, options);
            // Not awaited, so the window never waits on the analytics post and any failure in it
            // stays off the UI path.
            Task.Run(() => APIHelper.PostMixPanelEventsAsync(jsonString));
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(false);
        }

        private async void ButtonCreateAndApply_Click(object sender, RoutedEventArgs e)
        {
            bool shouldSync = false;
            // IPA text is the default; a non-empty alternate spelling replaces it and sets SayAs.
            // Since typing in one box clears the other, normally only one has text.
            string alternate = TextBoxIPA.Text;
            SayAs = false;
            if (TextBoxAlternateSpelling.Text.Length > 0)
            {
                alternate = TextBoxAlternateSpelling.Text;
                SayAs = true;
            }

            Pronunciation pronunciation = new Pronunciation()
            {
                Word = DefaultWord,
                Alternate = alternate,
                SayAs = SayAs,
                VoiceId = VoiceId,
                Suggested = false,
                ParagraphId = SubBlockId
            };

            Soldevik.Globals globals = CurrentContext.Get();
            // Update mode edits the matching entry in place, found by word (ignoring case) and its
            // previous alternate, instead of adding a new one.
            if (PronunciationState == PronunciationStateEnum.UPDATE_CUSTOM_PRONUNCIATION)
            {
                Pronunciation givenPronunciation = globals.PronunciationList.FirstOrDefault(x => string.Equals(x.Word, DefaultWord, StringComparison.OrdinalIgnoreCase) && x.Alternate == ExistingAlternateWord);
                givenPronunciation.Alternate = pronunciation.Alternate;
                givenPronunciation.SayAs = pronunciation.SayAs;
                givenPronunciation.VoiceId = pronunciation.VoiceId;
                givenPronunciation.Suggested = pronunciation.Suggested;
                givenPronunciation.ParagraphId = pronunciation.ParagraphId;
                shouldSync = true;
                // Keeps the key current, so a later update from this dialog finds the entry by its
                // new alternate.
                ExistingAlternateWord = pronunciation.Alternate;
            }
            else
            {
                // A duplicate must match word (ignoring case), alternate and SayAs; the same text
                // saved as the other kind counts as new. A duplicate only shows a toast, and the
                // dialog then closes with false without syncing.
                var existing = globals.PronunciationList.Find(x => string.Equals(x.Word, DefaultWord, StringComparison.OrdinalIgnoreCase) && x.Alternate == alternate && x.SayAs == SayAs);
                if (existing == null)
                {
                    globals.PronunciationList.Add(pronunciation);
                    ExistingAlternateWord = pronunciation.Alternate;
                    shouldSync = true;
                }
                else
                {
                    Log.Information("Pronunciation already exists");
                    globals.ToastMessage(ToastMessageLoggingStates.INFO, "Pronunciation already exists");
                }
            }

            if (shouldSync)
            {
                // The overlay blocks a second click while the sync is awaited.
                GridProgressBar.Visibility = Visibility.Visible;
                var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                // The whole list is sent, not just the changed entry.
                string jsonString = JsonSerializer.Serialize(globals.PronunciationList, options);
                await APIHelper.SyncPronunciationAsync(jsonString);

                MixPanelHelper mixPanelHelper = new MixPanelHelper();
                // The success event records which input kind was saved.
                MixPanelRequest mixPanelRequest = mixPanelHelper.CreateEventForCustomPronunciationSuccess(SayAs ? StringConstants.MPE_ALTERNATE_SPELLING : StringConstants.MPE_TYPE_IPA);
                jsonString = JsonSerializer.Serialize(mixPanelRequest, options);
                Task.Run(() => APIHelper.PostMixPanelEventsAsync(jsonString));

                CloseWindow(true);
            }
            else
            {
                CloseWindow(false);
            }
        }

        /// <summary>
        /// Stops playback, drops cached audio and signals the pending preview's token before
        /// closing. The preview handler checks that token before caching or changing the icon.
        /// </summary>
        private void CloseWindow(bool dialogResult)
        {
            if (WavOutEvent.PlaybackState == PlaybackState.Playing)
            {
                WavOutEvent.Stop();
            }

            PronunciationAudio.Clear();
            if (CTS != null)
            {
                CTS.Cancel();
            }

            // A window already closed, by Escape or Back while a sync was awaited, is left as it
            // closed.
            Window window = Window.GetWindow(this);
            if (window != null && window.IsVisible)
            {
                window.DialogResult = dialogResult;
                window.Close();
            }
        }

        /// <summary>
        /// Typing here clears the other box. If that box held text, its handler runs and sets
        /// ApplyButtonEnabled to false, so the true set next must come after the clearing to win.
        /// </summary>
        private void TextBoxIPA_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (textBox.Text.Length > 0)
                {
                    TextBoxAlternateSpelling.Text = "";
                    ApplyButtonEnabled = true;
                }
                else
                {
                    ApplyButtonEnabled = false;
                }
            }
        }

        /// <summary>
        /// Mirror of the IPA handler: the two boxes exclude each other, and the button is enabled
        /// only while the edited box has text.
        /// </summary>
        private void TextBoxAlternateSpelling_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (textBox.Text.Length > 0)
                {
                    TextBoxIPA.Text = "";
                    ApplyButtonEnabled = true;
                }
                else
                {
                    ApplyButtonEnabled = false;
                }
            }
        }

        /// <summary>
        /// The button's Tag holds the state. Null means idle, RENDERING means a request is pending,
        /// PLAYING means audio is playing. Audio is cached by alternate text and mode, so previewing
        /// the same text as the same kind again plays from memory.
        /// </summary>
        private async void ButtonPreview_Click(object sender, RoutedEventArgs e)
        {
            string alternate = TextBoxIPA.Text;
            // This local shadows the SayAs property, so previewing never changes the value used
            // when saving.
            bool SayAs = false;
            if (TextBoxAlternateSpelling.Text.Length > 0)
            {
                alternate = TextBoxAlternateSpelling.Text;
                SayAs = true;
            }

            if (ButtonPreview.Tag == null)
            {
                // A cached clip plays at once with no request.
                if (PronunciationAudio.ContainsKey((alternate, SayAs)))
                {
                    UpdateButtonPreviewIcon(MediaStateEnum.PLAYING);
                    PlayAudioAsync(PronunciationAudio[(alternate, SayAs)]);
                }
                else
                {
                    try
                    {
                        // With Tag set to RENDERING, further clicks reach the else branch, match
                        // neither state there and are ignored until the request ends.
                        UpdateButtonPreviewIcon(MediaStateEnum.RENDERING);
                        Pronunciation pronunciation = new Pronunciation()
                        {
                            Word = DefaultWord,
                            Alternate = alternate,
                            Style = "",
                            SayAs = SayAs
                        };
                        var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                        string jsonString = JsonSerializer.Serialize(pronunciation, options);
                        // A fresh source for each request, stored so CloseWindow can cancel it.
                        CTS = new CancellationTokenSource();
                        HttpResponse httpResponse = await APIHelper.GetCheckPronunciationAsync(VoiceId, jsonString, CTS.Token);
                        // The first call checks the pronunciation and returns JSON whose Url is
                        // then downloaded as audio. A non-OK status or unsuccessful response code
                        // only restores the idle icon; nothing is cached, so the next click
                        // retries.
                        if (HttpStatusCode.OK == httpResponse.StatusCode)
                        {
                            CheckPronunciationResponse checkPronunciationResponse = JsonSerializer.Deserialize<CheckPronunciationResponse>(httpResponse.Content, options);
                            if (checkPronunciationResponse.ResponseCode == ResponseCode.SUCCESS)
                            {
                                httpResponse = await APIHelper.GetAudioDataAsync(checkPronunciationResponse.Url, CTS.Token);
                                // If the dialog was closed during the download, nothing is cached
                                // and the icon is left alone.
                                if (!CTS.IsCancellationRequested)
                                {
                                    // The icon returns to idle and the audio is cached but not
                                    // played; a second click plays it from the cache.
                                    UpdateButtonPreviewIcon(MediaStateEnum.RENDERED);
                                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                                    {
                                        PronunciationAudio.Add((alternate, SayAs), httpResponse.RawBytes);
                                        MixPanelHelper mixPanelHelper = new MixPanelHelper();
                                        MixPanelRequest mixPanelRequest = mixPanelHelper.CreateEventForCustomPronunciationPreview(SayAs ? StringConstants.MPE_ALTERNATE_SPELLING : StringConstants.MPE_TYPE_IPA);
                                        jsonString = JsonSerializer.Serialize(mixPanelRequest, options);
                                        Task.Run(() => APIHelper.PostMixPanelEventsAsync(jsonString));
                                    }
                                }
                            }
                            else
                            {
                                UpdateButtonPreviewIcon(MediaStateEnum.RENDERED);
                            }
                        }
                        else
                        {
                            UpdateButtonPreviewIcon(MediaStateEnum.RENDERED);
                        }
                    }
                    catch (OperationCanceledException ex)
                    {
                        Log.Information(ex.Message);
                    }
                    finally
                    {
                        // Nulling the property stops CloseWindow from cancelling a disposed
                        // source.
                        CTS.Dispose();
                        CTS = null;
                    }
                }
            }
            else
            {
                // Stopping also raises PlaybackStopped, which sets the idle icon again; the repeat
                // is harmless because each update swaps exactly one icon.
                if ((MediaStateEnum)ButtonPreview.Tag == MediaStateEnum.PLAYING)
                {
                    WavOutEvent.Stop();
                    UpdateButtonPreviewIcon(MediaStateEnum.RENDERED);
                }
                else if ((MediaStateEnum)ButtonPreview.Tag == MediaStateEnum.RENDERED)
                {
                    UpdateButtonPreviewIcon(MediaStateEnum.PLAYING);
                    PlayAudioAsync(PronunciationAudio[(alternate, SayAs)]);
                }
            }
        }

        /// <summary>
        /// The button's content must be a StackPanel whose first child is the icon. The new icon is
        /// inserted at index 0 and the old one, pushed to index 1, is removed, so the panel keeps
        /// one icon. RENDERED stores null in Tag, which the preview handler treats as idle.
        /// </summary>
        private void UpdateButtonPreviewIcon(MediaStateEnum mediaState)
        {
            StackPanel stackPanel = ButtonPreview.Content as StackPanel;
            switch (mediaState)
            {
                case MediaStateEnum.RENDERING:
                    ButtonPreview.Tag = mediaState;
                    CircularLoader circularLoader = new CircularLoader();
                    circularLoader.SpinnerColor = (SolidColorBrush)FindResource("DarkGray5");
                    circularLoader.Width = 18;
                    circularLoader.Height = 18;
                    stackPanel.Children.Insert(0, circularLoader);
                    break;
                case MediaStateEnum.RENDERED:
                    ButtonPreview.Tag = null;
                    Path renderedPath = new Path();
                    renderedPath.Data = (Geometry)FindResource("SoundOnPath");
                    renderedPath.Fill = (SolidColorBrush)FindResource("DarkGray5");
                    renderedPath.Width = 24;
                    renderedPath.Height = 24;
                    stackPanel.Children.Insert(0, renderedPath);
                    break;
                case MediaStateEnum.PLAYING:
                    ButtonPreview.Tag = mediaState;
                    Path playingPath = new Path();
                    playingPath.Data = (Geometry)FindResource("SubBlockAddPausePath");
                    playingPath.Fill = (SolidColorBrush)FindResource("DarkGray5");
                    playingPath.Width = 16;
                    playingPath.Height = 16;
                    stackPanel.Children.Insert(0, playingPath);
                    break;
            }

            stackPanel.Children.RemoveAt(1);
        }

        /// <summary>
        /// Runs synchronously despite its name. The bytes are wrapped in a stream, a reader is
        /// chosen from the header, and the shared player is re-initialised with it on every play.
        /// </summary>
        private void PlayAudioAsync(byte[] rawBytes)
        {
            MemoryStream memoryStream = new MemoryStream(rawBytes);
            IWaveProvider provider = null;
            if (AudioFormat.WAV == IdentifyAudioFormat(rawBytes))
            {
                provider = new WaveFileReader(memoryStream);
            }
            else//It is MP3 in all cases
            {
                provider = new Mp3FileReader(memoryStream);
            }

            WavOutEvent.Init(provider);
            WavOutEvent.Play();
        }

        /// <summary>
        /// The icon change goes through the button's dispatcher because it edits UI elements.
        /// </summary>
        private void WavOutEvent_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            if (ButtonPreview != null)
            {
                ButtonPreview.Dispatcher.Invoke(() =>
                {
                    UpdateButtonPreviewIcon(MediaStateEnum.RENDERED);
                });
            }
        }

        /// <summary>
        /// Checks leading bytes: two signatures (three bytes and two bytes) map to MP3, a four-byte
        /// signature maps to WAV, and anything else is treated as MP3. Unless an earlier check
        /// matches, the data needs at least four bytes.
        /// </summary>
        internal static AudioFormat IdentifyAudioFormat(byte[] data)
        {
            if (data[0] == 0x49 && data[1] == 0x44 && data[2] == 0x33)
            {
                return AudioFormat.MP3;
            }
            else if (data[0] == 0xFF && data[1] == 0xFB)
            {
                return AudioFormat.MP3;
            }
            else if (data[0] == 0x52 && data[1] == 0x49 && data[2] == 0x46 && data[3] == 0x46)
            {
                return AudioFormat.WAV;
            }
            else
            {
                return AudioFormat.MP3;
            }
        }

        /// <summary>
        /// Escape closes the dialog with false, just like Back.
        /// </summary>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseWindow(false);
            }
        }

        /// <summary>
        /// Unlike create, a duplicate here shows a warning and returns with the dialog still open.
        /// The project is changed only after the confirmation dialog returns true.
        /// </summary>
        private async void ButtonCreateAndApplyToProject_Click(object sender, RoutedEventArgs e)
        {
            string alternate = TextBoxIPA.Text;
            SayAs = false;
            if (TextBoxAlternateSpelling.Text.Length > 0)
            {
                alternate = TextBoxAlternateSpelling.Text;
                SayAs = true;
            }

            Pronunciation newPronunciation = new Pronunciation()
            {
                Word = DefaultWord,
                Alternate = alternate,
                SayAs = SayAs,
                VoiceId = VoiceId,
                Suggested = false,
                ParagraphId = SubBlockId
            };

            Soldevik.Globals globals = CurrentContext.Get();
            var existing = globals.PronunciationList.Find(x => string.Equals(x.Word, DefaultWord, StringComparison.OrdinalIgnoreCase) && x.Alternate == alternate && x.SayAs == SayAs);
            if (existing != null)
            {
                Log.Warning("Pronunciation already exists");
                globals.ToastMessage(ToastMessageLoggingStates.WARN, "Pronunciation already exists");
                return;
            }

            ApplyingToProjectDialog applyingToProjectDialog = new ApplyingToProjectDialog();
            // Hidden by opacity while the modal confirmation is shown, and made visible again
            // afterwards whatever the result.
            Opacity = 0;
            bool? resultApplying = applyingToProjectDialog.ShowDialog();
            Opacity = 1;
            if (resultApplying == true)
            {
                globals.PronunciationList.Add(newPronunciation);
                ExistingAlternateWord = newPronunciation.Alternate;
                GridProgressBar.Visibility = Visibility.Visible;

                var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                string jsonString = JsonSerializer.Serialize(globals.PronunciationList, options);
                await APIHelper.SyncPronunciationAsync(jsonString);

                // Project entries match on word alone (ignoring case): an existing one is
                // overwritten with the new alternate, SayAs and voice and its Style is cleared,
                // otherwise a new entry is added.
                List<Pronunciation> pronunciations = globals.Project.Pronunciations;
                Pronunciation projectPronunciation = pronunciations.FirstOrDefault(x => string.Equals(x.Word, DefaultWord, StringComparison.OrdinalIgnoreCase));
                if (projectPronunciation != null)
                {
                    projectPronunciation.Word = DefaultWord;
                    projectPronunciation.Alternate = newPronunciation.Alternate;
                    projectPronunciation.Style = "";
                    projectPronunciation.SayAs = SayAs;
                    projectPronunciation.VoiceId = VoiceId;
                }
                else
                {
                    pronunciations.Add(new Pronunciation()
                    {
                        Word = DefaultWord,
                        Alternate = newPronunciation.Alternate,
                        Style = "",
                        SayAs = SayAs,
                        VoiceId = VoiceId
                    });
                }

                // The bulk save sends every project pronunciation with an empty paragraph list.
                PronunciationCustomizationBulk pronunciationCustomizationBulk = new PronunciationCustomizationBulk()
                {
                    ProjectPronunciations = pronunciations,
                    ParaPronunciations = new List<Pronunciation>()
                };

                await APIHelper.SavePronunciationsBulkAsync(JsonSerializer.Serialize(pronunciationCustomizationBulk, options));
                // Runs only after both the sync and the bulk save have been awaited.
                globals.TaskPaneControl.ApplyPronunciationToProject("");

                AppliedToProject = true;
                CloseWindow(true);
            }
        }
    }
}
