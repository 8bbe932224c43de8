using NAudio.Wave;
using Soldevik;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Windows;
using System.Windows.Input;

namespace melvebex.Dialogs
{
    /// <summary>
    /// Picks how a word is spoken: as written, a suggestion of the service, one of the user's own
    /// pronunciations, or a new custom one. For a word already marked, Delete unmarks it.
    /// On OK, PronunciationStateEnum, SelectedAlt, SayAs and MixpanelActionType hold the choice.
    /// </summary>
    public partial class PronunciationDialog : Window
    {
        /// <summary>
        /// One row of the list. Alt is what gets spoken; SayAs true means Alt is a spelling and
        /// false means it is IPA, as the custom labels show.
        /// </summary>
        public class PronunciationOption
        {
            public string Alt { get; set; }
            public string Label { get; set; }
            public bool SayAs { get; set; }
            public PronunciationStateEnum State { get; set; }
            public string ActionType { get; set; }
        }

        public string SubBlockId { get; set; }
        public PronunciationStateEnum PronunciationStateEnum { get; set; }
        public string SelectedAlt { get; set; }
        public bool SayAs { get; set; }
        public string MixpanelActionType { get; set; }

        public string Word { get; }
        public ObservableCollection<PronunciationOption> Options { get; } = new ObservableCollection<PronunciationOption>();

        private string VoiceId { get; }
        private PhraseProperty ExistingPhrase { get; }
        private WaveOutEvent WavOutEvent { get; } = new WaveOutEvent();

        public PronunciationDialog(string voiceId, PhraseProperty phraseProperty)
        {
            InitializeComponent();
            Soldevik.Globals.LOG_FUNCTION();
            DataContext = this;
            VoiceId = voiceId;
            Word = phraseProperty.Text;
            ExistingPhrase = phraseProperty;
            // Delete is offered only for a phrase that already carries an Alt, that is, a word
            // already marked.
            ButtonDelete.Visibility = phraseProperty.Alt != null ? Visibility.Visible : Visibility.Collapsed;
            Loaded += PronunciationDialog_Loaded;
        }

        private async void PronunciationDialog_Loaded(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            GridProgressBar.Visibility = Visibility.Visible;
            // The default row, which speaks the word as written, is always first; the fallback
            // selection below relies on Options[0].
            Options.Add(new PronunciationOption { Alt = Word, Label = "Default", SayAs = true, State = PronunciationStateEnum.DEFAULT_PRONUNCIATION_SELECTED, ActionType = StringConstants.MPE_DEFAULT });

            HttpResponse response = await APIHelper.GetPronunciationSuggestions(VoiceId, Word);
            // If the suggestions call fails, the list holds only the default row and the user's
            // own pronunciations.
            if (HttpStatusCode.OK == response.StatusCode)
            {
                var suggestion = JsonSerializer.Deserialize<PronunciationSuggestion>(response.Content, new JsonSerializerOptions(JsonSerializerDefaults.Web));
                // The six lists add their rows in this fixed order; a list the service left null
                // is skipped.
                var suggestions = new[] { suggestion.Dictionary, suggestion.SharedList, suggestion.Numerics, suggestion.Abbreviations, suggestion.Interjections, suggestion.Others }
                    .Where(list => list != null).SelectMany(list => list);
                foreach (Suggestion item in suggestions)
                {
                    Options.Add(new PronunciationOption { Alt = item.Alt, Label = $"Suggestion {item.Ipa}", SayAs = true, State = PronunciationStateEnum.SMART_PRONUNCIATION_SELECTED, ActionType = StringConstants.MPE_SMART_SUGGESTION });
                }
            }
            else
            {
                CommonCode.HandleHttpErrors(response);
            }
            AddOwnPronunciations();
            // The row whose Alt matches the marked phrase is preselected; otherwise the default
            // row is.
            ListBoxOptions.SelectedItem = Options.FirstOrDefault(o => o.Alt == ExistingPhrase.Alt) ?? Options[0];
            GridProgressBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The user's own pronunciations of this word, from the list kept for the session.
        /// </summary>
        private void AddOwnPronunciations()
        {
            Soldevik.Globals.LOG_FUNCTION();
            // Matching ignores case, so "Launch" and "launch" share the user's pronunciations.
            foreach (Pronunciation pronunciation in CurrentContext.Get().PronunciationList.Where(p => string.Equals(p.Word, Word, StringComparison.OrdinalIgnoreCase)))
            {
                Options.Add(new PronunciationOption { Alt = pronunciation.Alternate, Label = pronunciation.SayAs ? "Custom spelling" : "Custom IPA", SayAs = pronunciation.SayAs, State = PronunciationStateEnum.CUSTOM_PRONUNCIATION_SELECTED, ActionType = StringConstants.MPE_CUSTOM });
            }
        }

        private void ListBoxOptions_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            PronunciationOption option = ListBoxOptions.SelectedItem as PronunciationOption;
            ButtonApply.IsEnabled = option != null;
            // Only the user's own pronunciations can be edited.
            ButtonEdit.IsEnabled = option?.State == PronunciationStateEnum.CUSTOM_PRONUNCIATION_SELECTED;
        }

        private async void ButtonPreview_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            if (!(ListBoxOptions.SelectedItem is PronunciationOption option))
            {
                return;
            }
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            // The preview sends the option's Alt and SayAs with an empty style, against this
            // dialog's voice.
            string body = JsonSerializer.Serialize(new Pronunciation { Word = Word, Alternate = option.Alt, Style = "", SayAs = option.SayAs }, options);
            GridProgressBar.Visibility = Visibility.Visible;
            HttpResponse response = await APIHelper.GetCheckPronunciationAsync(VoiceId, body);
            if (HttpStatusCode.OK == response.StatusCode)
            {
                CheckPronunciationResponse check = JsonSerializer.Deserialize<CheckPronunciationResponse>(response.Content, options);
                // Preview takes two steps: the check returns a URL, then the audio is fetched from
                // it. Only a failed check request reaches HandleHttpErrors; a non-success code or
                // a failed download plays nothing.
                if (check.ResponseCode == ResponseCode.SUCCESS)
                {
                    response = await APIHelper.GetAudioDataAsync(check.Url);
                    if (HttpStatusCode.OK == response.StatusCode)
                    {
                        Play(response.RawBytes);
                        TaskPaneControl.PostMixPanelEvent(new MixPanelHelper().CreateEventForPronunciationPreview(option.ActionType));
                    }
                }
            }
            else
            {
                CommonCode.HandleHttpErrors(response);
            }
            GridProgressBar.Visibility = Visibility.Collapsed;
        }

        private void Play(byte[] audio)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // The player is stopped before Init, so a second preview replaces the first on the
            // same player.
            WavOutEvent.Stop();
            WavOutEvent.Init(TaskPaneControl.CreateWaveProvider(audio));
            WavOutEvent.Play();
        }

        private void ButtonCustom_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            OpenCustomPronunciationDialog(PronunciationStateEnum.CREATE_NEW_PRONUNCIATION, null);
        }

        private void ButtonEdit_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            OpenCustomPronunciationDialog(PronunciationStateEnum.UPDATE_CUSTOM_PRONUNCIATION, ListBoxOptions.SelectedItem as PronunciationOption);
        }

        /// <summary>
        /// A custom pronunciation created or edited there is taken as the choice; an edit starts
        /// from the option's value, in the spelling or the IPA box. One applied to the whole project
        /// has already been marked in the plain text everywhere, so for a plain word the dialog
        /// closes without a choice of its own; a word already marked takes it as the choice.
        /// </summary>
        private void OpenCustomPronunciationDialog(PronunciationStateEnum state, PronunciationOption existing)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // The existing option's SayAs picks the box its value opens in: spelling when true,
            // IPA when false. For a new pronunciation both boxes start empty.
            CustomPronunciationDialog dialog = new CustomPronunciationDialog
            {
                Owner = this,
                DefaultWord = Word,
                VoiceId = VoiceId,
                SubBlockId = SubBlockId,
                PronunciationState = state,
                ExistingAlternateWord = existing?.Alt,
                Alternate = existing?.SayAs == true ? existing.Alt : null,
                IPA = existing?.SayAs == false ? existing.Alt : null
            };
            // This dialog stays the custom dialog's owner but is hidden while that dialog is open.
            Opacity = 0;
            bool? result = dialog.ShowDialog();
            Opacity = 1;
            if (result != true)
            {
                return;
            }
            if (dialog.AppliedToProject && ExistingPhrase.Alt == null)
            {
                CloseWindow(false);
                return;
            }
            PronunciationStateEnum = state;
            // The choice is read back from the custom dialog, not from the selected row.
            SelectedAlt = dialog.ExistingAlternateWord;
            SayAs = dialog.SayAs;
            MixpanelActionType = StringConstants.MPE_CUSTOM;
            CloseWindow(true);
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            PronunciationStateEnum = PronunciationStateEnum.Delete;
            MixpanelActionType = StringConstants.MPE_DEFAULT;
            CloseWindow(true);
        }

        private void ButtonApply_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // The cast relies on Apply being enabled only while a row is selected, as
            // SelectionChanged does.
            PronunciationOption option = (PronunciationOption)ListBoxOptions.SelectedItem;
            PronunciationStateEnum = option.State;
            SelectedAlt = option.Alt;
            SayAs = option.SayAs;
            MixpanelActionType = option.ActionType;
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
        /// Every way of closing comes here, so the player is always stopped and disposed; a closed
        /// dialog cannot play again.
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
