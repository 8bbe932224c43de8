using melvebex.Dialogs;
using Soldevik;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace melvebex.Components
{
    /// <summary>
    /// One sub-block's text in a block. Named SBL_slideId_blockId_subBlockId; the inline
    /// pronunciation elements find it through their DataContext.
    /// </summary>
    public partial class SubBlockControl : UserControl
    {
        /// <summary>
        /// Set by an edit and cleared when the text is synced.
        /// </summary>
        private bool IsEdited { get; set; }

        public Soldevik.MediaStateEnum MediaState { get; set; }

        public SubBlockControl()
        {
            InitializeComponent();
            // The control is its own DataContext; the inline pronunciation elements inside it rely
            // on this to find it.
            DataContext = this;
            // A new control starts as not rendered. TaskPaneControl's object initializer runs
            // after this and sets the state from the sub-block.
            MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
        }

        private void SubBlockControl_Loaded(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            UpdatePlaceholder();
        }

        /// <summary>
        /// The block this sub-block sits in (its StackPanelBlock's owner).
        /// </summary>
        private BlockControl ParentBlockControl
        {
            get
            {
                // Walks up the logical tree; the result is null while the control is not inside a
                // BlockControl.
                DependencyObject parent = this;
                while (parent != null && !(parent is BlockControl))
                {
                    parent = LogicalTreeHelper.GetParent(parent);
                }
                return parent as BlockControl;
            }
        }

        /// <summary>
        /// Text filled in before the control is shown is not an edit.
        /// </summary>
        private void SubBlockText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Without this check, filling the box from the project would mark it edited and not
            // rendered.
            if (!IsLoaded)
            {
                return;
            }
            IsEdited = true;
            // Any edit makes this sub-block and its block need rendering. Generate then renders
            // again instead of playing the old audio.
            MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
            BlockControl blockControl = ParentBlockControl;
            if (blockControl != null)
            {
                blockControl.MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
            }
            UpdatePlaceholder();
        }

        private void SubBlockText_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            BlockControl blockControl = ParentBlockControl;
            if (blockControl != null)
            {
                // The name follows SBL_slideId_blockId_subBlockId; the block records which
                // sub-block has the keyboard focus.
                blockControl.ActiveSubBlock = CommonCode.ExtractSubBlockControlIds(Name).subBlockId;
            }
        }

        private async void SubBlockText_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            await SyncIfEdited();
        }

        private async Task SyncIfEdited()
        {
            Soldevik.Globals.LOG_FUNCTION();
            if (!IsEdited)
            {
                return;
            }
            // The flag is cleared before the await, so a call made while this sync runs returns at
            // once. An edit made in the meantime sets the flag again for the next sync.
            IsEdited = false;
            (_, string blockId, string subBlockId) = CommonCode.ExtractSubBlockControlIds(Name);
            await PronunciationHelper.SyncSubBlockProperties(blockId, subBlockId, SubBlockText.Document);
        }

        /// <summary>
        /// An empty box shows the placeholder text in the language of the block's voice.
        /// </summary>
        private void UpdatePlaceholder()
        {
            (_, string blockId, _) = CommonCode.ExtractSubBlockControlIds(Name);
            // If the block or its voice is missing, the placeholder is still set, with no language
            // or accent.
            Voice voice = CurrentContext.Get().Project.Blocks.Find(b => b.BlockId == blockId)?.Voice;
            // Emptiness is judged by the character count of the phrases, not by the raw text of
            // the box.
            bool empty = PronunciationHelper.GetCharacterCount(PronunciationHelper.GetPhrasePropertyList(SubBlockText.Document)) == 0;
            TextBlockPlaceholder.Text = LanguagePlaceholderText.GetPlaceholderText(voice?.Language ?? "", voice?.Accent);
            TextBlockPlaceholder.Visibility = empty ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Marks the selected word with a pronunciation chosen in PronunciationDialog.
        /// </summary>
        private async void MenuItemPronunciation_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            Soldevik.Globals globals = CurrentContext.Get();
            string selection = SubBlockText.Selection.Text;
            // A selection of only whitespace counts as nothing selected.
            if (selection.Trim().Length == 0)
            {
                globals.ToastMessage(ToastMessageLoggingStates.INFO, "Select a word to add its pronunciation");
                return;
            }
            if (PronunciationHelper.CheckIfSelectionContainsInlineUIContainer(SubBlockText))
            {
                globals.ToastMessage(ToastMessageLoggingStates.WARN, "The selection already holds a pronunciation or a pause");
                return;
            }
            // The offsets trim the selection to the word. For " word  " they are 1 leading and 2
            // trailing, so the range covers "word".
            TextRange word = PronunciationHelper.GetProperTextSelectionWithoutSpaces(SubBlockText.Selection,
                selection.Length - selection.TrimStart().Length, selection.Length - selection.TrimEnd().Length);
            if (!PronunciationHelper.CheckIfSelectionIsCompleteWord(word) || !PronunciationHelper.IsSelectionProperWord(word.Text))
            {
                globals.ToastMessage(ToastMessageLoggingStates.WARN, "Select one whole word, letters and digits only");
                return;
            }

            // The edit so far is synced first, so the project-wide apply of a custom
            // pronunciation starts from this sub-block's current text.
            await SyncIfEdited();
            TaskPaneControl.PostMixPanelEvent(new MixPanelHelper().CreateEventForPronunciationStart());

            (_, string blockId, string subBlockId) = CommonCode.ExtractSubBlockControlIds(Name);
            // The phrase has no Alt, so the dialog hides Delete for this plain word.
            PronunciationDialog dialog = new PronunciationDialog(globals.Project.Blocks.Find(b => b.BlockId == blockId).Voice.VoiceId, new PhraseProperty { Text = word.Text })
            {
                SubBlockId = subBlockId
            };
            // Cancel, a close without a choice (as after a project-wide apply) and Delete all
            // leave the text unchanged.
            if (TaskPaneControl.ShowDialogOverPowerPoint(dialog) != true || dialog.PronunciationStateEnum == PronunciationStateEnum.Delete)
            {
                return;
            }

            PronunciationTextBlock pronunciationTextBlock = new PronunciationTextBlock
            {
                Text = word.Text,
                Alt = dialog.SelectedAlt ?? "",
                SayAs = dialog.SayAs
            };
            pronunciationTextBlock.ButtonExistingPronunciationClick += PronunciationHelper.ButtonExistingPronunciationClick;
            // The start is taken before the word is cleared; the container is then inserted at
            // that point, in the word's place.
            TextPointer insertionPosition = word.Start;
            word.Text = string.Empty;
            InlineUIContainer inlineUIContainer = new InlineUIContainer(pronunciationTextBlock, insertionPosition)
            {
                Tag = StringConstants.TAG_PRONUNCIATION,
                Cursor = Cursors.Hand
            };
            // The caret moves past the new element, so typing continues after the marked word.
            SubBlockText.CaretPosition = inlineUIContainer.ElementEnd;

            // Clearing the word raised TextChanged and set IsEdited, so this sync sends the text
            // with the new pronunciation in it.
            await SyncIfEdited();
            TaskPaneControl.PostMixPanelEvent(new MixPanelHelper().CreateEventForPronunciationSuccess(StringConstants.MPE_PRONUNCIATION_LEVEL_VALUE_SUBBLOCK, StringConstants.MPE_CREATE, dialog.MixpanelActionType));
        }
    }
}
