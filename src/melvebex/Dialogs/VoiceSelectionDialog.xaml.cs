using melvebex.Components;
using NAudio.Wave;
using Soldevik;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace melvebex.Dialogs
{
    /// <summary>
    /// Picks a block's voice: language, then a voice of that language (each with a sample to try),
    /// then one of its styles. On Choose, SelectedVoice and SelectedStyle hold the choice.
    /// </summary>
    public partial class VoiceSelectionDialog : Window, INotifyPropertyChanged
    {
        public class VoiceItem
        {
            public Voice Voice { get; set; }
            public ImageSource Avatar { get; set; }
        }

        public class StyleItem
        {
            public string Style { get; set; }
            public string Label { get; set; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string selectedLanguage;
        public string SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                selectedLanguage = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<VoiceItem> Voices { get; } = new ObservableCollection<VoiceItem>();
        public ObservableCollection<StyleItem> Styles { get; } = new ObservableCollection<StyleItem>();
        public Voice SelectedVoice { get; private set; }
        public string SelectedStyle { get; private set; }

        private WaveOutEvent WavOutEvent { get; set; }

        public VoiceSelectionDialog(Voice voice, string style)
        {
            DataContext = this;
            InitializeComponent();
            Soldevik.Globals.LOG_FUNCTION();
            Soldevik.Globals globals = CurrentContext.Get();
            WavOutEvent = new WaveOutEvent();

            LanguageContentPopup languageContentPopup = new LanguageContentPopup(globals.LanguageAccent);
            languageContentPopup.ButtonLanguageSelectedClick += LanguageContentPopup_ButtonLanguageSelectedClick;
            PopupLanguage.Child = languageContentPopup;

            // Opens on the block's current language, then restores its voice and style. If the
            // voice is not listed, nothing is selected, so there is no style and Choose is
            // disabled.
            ShowLanguage(CommonCode.ConcatenateLanguageAndAccent(voice.Language, voice.Accent));
            ListBoxVoices.SelectedItem = Voices.FirstOrDefault(v => v.Voice.VoiceId == voice.VoiceId);
            // This must follow the voice selection, because selecting a voice refills Styles and
            // preselects its first style.
            ComboBoxStyle.SelectedItem = Styles.FirstOrDefault(s => s.Style == style);

            TaskPaneControl.PostMixPanelEvent(new MixPanelHelper().CreateEventForVoiceSelectionStart());
        }

        private void ShowLanguage(string language)
        {
            Soldevik.Globals.LOG_FUNCTION();
            Soldevik.Globals globals = CurrentContext.Get();
            SelectedLanguage = language;
            // A language missing from the map leaves the list empty and no voice selected.
            Voices.Clear();
            if (globals.LanguageVoicesMap.TryGetValue(language, out var voices))
            {
                foreach (Voice voice in voices)
                {
                    // A voice without an avatar, or one not in the map, gets a null image.
                    globals.AvatarBitmapImageMap.TryGetValue(voice.Avatar ?? "", out var avatar);
                    Voices.Add(new VoiceItem { Voice = voice, Avatar = avatar });
                }
            }
            // Preselecting the first voice fills the styles through SelectionChanged.
            ListBoxVoices.SelectedIndex = Voices.Count > 0 ? 0 : -1;
        }

        private void LanguageContentPopup_ButtonLanguageSelectedClick(object sender, System.EventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            PopupLanguage.IsOpen = false;
            ShowLanguage((sender as LanguageContentPopup).SelectedLanguage);
        }

        private void ListBoxVoices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            Styles.Clear();
            VoiceItem item = ListBoxVoices.SelectedItem as VoiceItem;
            // With no voice selected the style list stays empty.
            foreach (string style in item?.Voice.VoiceStyles ?? Enumerable.Empty<string>())
            {
                Styles.Add(new StyleItem { Style = style, Label = $"{EmojiConstants.GetEmoji(style)} {style}" });
            }
            // The first style is preselected; with no styles, Choose returns an empty style.
            ComboBoxStyle.SelectedIndex = Styles.Count > 0 ? 0 : -1;
            ButtonChoose.IsEnabled = item != null;
        }

        private void ComboBoxStyle_DropDownOpened(object sender, System.EventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            if (ListBoxVoices.SelectedItem is VoiceItem item)
            {
                TaskPaneControl.PostMixPanelEvent(new MixPanelHelper().CreateEventForStyleStart(item.Voice.VoiceName));
            }
        }

        private void ComboBoxStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // The open-dropdown check counts only a style the user picked from the list, not the
            // refills when the voice changes.
            if (ComboBoxStyle.IsDropDownOpen && ListBoxVoices.SelectedItem is VoiceItem item && ComboBoxStyle.SelectedItem is StyleItem style)
            {
                TaskPaneControl.PostMixPanelEvent(new MixPanelHelper().CreateEventForStyleSuccess(item.Voice.VoiceName, style.Style));
            }
        }

        /// <summary>
        /// Plays the sample LoadingPage downloaded for the voice's avatar.
        /// </summary>
        private void ButtonTry_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            VoiceItem item = (sender as Button).DataContext as VoiceItem;
            // The sample file is named after the voice's avatar. The app-data path is joined
            // without a separator of its own, so it must end with one.
            string samplePath = $"{WindowsUtility.GetLocalAppDataPath()}SampleVoices\\{item.Voice.Avatar}.mp3";
            if (!File.Exists(samplePath))
            {
                CurrentContext.Get().ToastMessage(ToastMessageLoggingStates.INFO, "No sample for this voice");
                return;
            }
            byte[] audio = File.ReadAllBytes(samplePath);
            // The dialog reuses one player, so a new sample stops the previous one first.
            WavOutEvent.Stop();
            WavOutEvent.Init(TaskPaneControl.CreateWaveProvider(audio));
            WavOutEvent.Play();

            int index = Voices.IndexOf(item);
            TaskPaneControl.PostMixPanelEvent(new MixPanelHelper().CreateEventForVoiceTry(item.Voice, (ComboBoxStyle.SelectedItem as StyleItem)?.Style ?? "", index, 0));
        }

        private void ButtonChoose_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            VoiceItem item = (VoiceItem)ListBoxVoices.SelectedItem;
            SelectedVoice = item.Voice;
            // With no style selected the block gets an empty style.
            SelectedStyle = (ComboBoxStyle.SelectedItem as StyleItem)?.Style ?? "";
            TaskPaneControl.PostMixPanelEvent(new MixPanelHelper().CreateEventForVoiceSelectionSuccess(StringConstants.MPE_ENTRY_POINT_BLOCK, SelectedVoice, SelectedStyle, Voices.IndexOf(item), 0));
            CloseWindow(true);
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            CloseWindow(false);
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseWindow(false);
            }
        }

        /// <summary>
        /// Every way of closing comes here, so the player is always stopped and disposed.
        /// </summary>
        private void CloseWindow(bool dialogResult)
        {
            Soldevik.Globals.LOG_FUNCTION();
            WavOutEvent.Stop();
            WavOutEvent.Dispose();
            DialogResult = dialogResult;
            Close();
        }
    }
}
