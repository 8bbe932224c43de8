using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Windows.Interop;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls.Primitives;
using melvebex.Components;
using melvebex.Dialogs;

namespace Soldevik
{
    /// <summary>
    /// Static helpers that turn a sub-block's FlowDocument into a list of phrase properties and
    /// back, and sync that list to the service.
    /// </summary>
    public static class PronunciationHelper
    {
        /// <summary>
        /// Adjusts the text selection to exclude any leading and trailing spaces.
        /// </summary>
        /// <param name="textSelection">The current text selection in FlowDocument.</param>
        /// <param name="noOfSpacesBeforeTheWord">Number of leading spaces to exclude.</param>
        /// <param name="noOfSpacesAfterTheWord">Number of trailing spaces to exclude.</param>
        /// <returns>A TextRange object representing the adjusted selection.</returns>
        public static TextRange GetProperTextSelectionWithoutSpaces(TextSelection textSelection, int noOfSpacesBeforeTheWord, int noOfSpacesAfterTheWord)
        {
            // Get the start and end positions of the original selection
            TextPointer start = textSelection.Start;
            // GetPositionAtOffset returns null when the offset runs past the document, and a
            // TextRange built from a null pointer throws, so the counts must fit inside the
            // selection.
            TextPointer end = textSelection.End;

            // Adjust the start position to exclude leading spaces
            TextPointer startOfWord = start.GetPositionAtOffset(noOfSpacesBeforeTheWord, LogicalDirection.Forward);

            // Adjust the end position to exclude trailing spaces
            TextPointer endOfWord = end.GetPositionAtOffset(-noOfSpacesAfterTheWord, LogicalDirection.Backward);

            // Return the adjusted TextRange
            return new TextRange(startOfWord, endOfWord);
        }

        /// <summary>
        /// Validates whether the selected text is a proper word without special characters.
        /// </summary>
        /// <param name="SelectionText">The text to validate.</param>
        /// <returns>True if the text is a proper word; otherwise, false.</returns>
        public static bool IsSelectionProperWord(String SelectionText)
        {
            // SelectionText length will not be considered as 0 at anytime because it will be prevent before calling this function
            // If selectionText contain any special character then it is consider as invalid word 
            if (SelectionText.Length > 0 && ContainsSpecialCharacters(SelectionText))
            {
                // An empty string never matches the pattern, so it returns true.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if the input string contains any special characters.
        /// </summary>
        /// <param name="input">The string to be checked for special characters.</param>
        /// <returns>True if the string contains special characters; otherwise, false.</returns>
        public static bool ContainsSpecialCharacters(string input)
        {
            // Define a regex pattern to match special characters
            Regex regex = new Regex("[^a-zA-Z0-9]");
            // Anything outside ASCII letters and digits counts as special, including spaces,
            // hyphens, apostrophes and accented letters, so "don't" or "café" is rejected.
            return regex.IsMatch(input);
        }

        /// <summary>
        /// Check if the selected text in the RichTextBox contains any InlineUIContainer elements.
        /// </summary>
        /// <param name="richTextBox">The RichTextBox to check for selection.</param>
        /// <returns>True if the selection contains InlineUIContainer elements; otherwise, false.</returns>

        public static bool CheckIfSelectionContainsInlineUIContainer(RichTextBox richTextBox)
        {
            // Walks forward from the selection start and stops at the first embedded element,
            // returning true only if that element lies inside the selection.
            bool isThereAnyPronunciation = false;
            // Get the start and end pointers of the selection
            TextPointer pointer = richTextBox.Selection.Start;
            TextPointerContext pointerContext = pointer.GetPointerContext(LogicalDirection.Forward);
            var proceed = true;
            // Loop through the selection to find all InlineUIContainer
            while (pointerContext != TextPointerContext.None)
            {
                if (pointerContext == TextPointerContext.EmbeddedElement)
                {
                    // Check if pronunciation already exists in the selection
                    TextPointer nextPointer = pointer.GetPositionAtOffset(1, LogicalDirection.Forward);
                    // Testing the position one symbol past the element tells whether the element
                    // itself, not just its opening edge, is covered by the selection.
                    if (richTextBox.Selection.Contains(nextPointer))
                    {
                        // If it does, skip processing and move to the next pointer
                        isThereAnyPronunciation = true;
                        proceed = false;
                    }
                    else
                    {
                        proceed = false;
                        // The first embedded element lies outside the selection, so any later one
                        // is outside too and the walk can stop.
                        break;
                    }
                }
                if (!proceed)
                    break;
                // Move to the next context position
                do
                {
                    // Skips element starts and ends so the loop only stops on text, an embedded
                    // element, or the end of the document.
                    pointer = pointer.GetNextContextPosition(LogicalDirection.Forward);
                    pointerContext = pointer.GetPointerContext(LogicalDirection.Forward);
                }
                while (pointerContext != TextPointerContext.Text && pointerContext != TextPointerContext.EmbeddedElement && pointerContext != TextPointerContext.None);
            }
            return isThereAnyPronunciation;
        }

        /// <summary>
        /// Checks if the selected text range forms a complete valid word.
        /// </summary>
        /// <param name="textRange">The text range to check.</param>
        /// <returns>True if the text range is a complete word; otherwise, false.</returns>
        public static bool CheckIfSelectionIsCompleteWord(TextRange textRange)
        {
            // Check Left side of selected text
            if (CheckIfTextContainsAnyCharacter(new TextRange(textRange.Start.GetPositionAtOffset(-1, LogicalDirection.Backward), textRange.Start)))
            {
                // A letter or digit right before the selection means the selection starts
                // mid-word.
                return false;
            }
            // Check Right side of selected text
            TextPointer rightOfSelection = textRange.End.GetPositionAtOffset(1, LogicalDirection.Forward);
            // At the very end of the document rightOfSelection is null, and TextRange throws on a
            // null pointer.
            if (CheckIfTextContainsAnyCharacter(new TextRange(textRange.End, rightOfSelection)))
            {
                return false;
            }
            // Check if selection contains space in between words
            if (CheckIfWordContainsSpaceInBetween(textRange.Text))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if the given text contains spaces in between words.
        /// </summary>
        /// <param name="text">The text to check for spaces.</param>
        /// <returns>True if the text contains spaces; otherwise, false.</returns>
        public static bool CheckIfWordContainsSpaceInBetween(String text)
        {
            // True only for an inner space: "a b" and " a b" return true, while " ab" and "ab "
            // return false.
            return text.Trim().Contains(' ');
        }

        /// <summary>
        /// Checks if the provided text range contains any meaningful text (letters, numbers, etc.).
        /// </summary>
        /// <param name="textRange">The text range to check.</param>
        /// <returns>True if the text range contains meaningful characters; otherwise, false.</returns>
        public static bool CheckIfTextContainsAnyCharacter(TextRange textRange)
        {
            bool response = false;
            // Punctuation next to the selection counts as a word boundary, the same as a space or
            // the edge of the text.
            if (textRange.Text != "" && textRange.Text != " " && !ContainsSpecialCharacters(textRange.Text))
            {
                response = true; // Character is found indicates left or right latter is there hence consider it as improper word
            }
            return response;
        }

        /// <summary>
        /// Opens the pronunciation dialog for an existing marked word; on OK it applies the edit,
        /// syncs the sub-block, then redraws the box from the stored list.
        /// </summary>
        public static async void ButtonExistingPronunciationClick(object sender, System.EventArgs e)
        {
            // Mixpanel start event
            MixPanelHelper helper = new MixPanelHelper();
            MixPanelRequest mixPanelRequest = helper.CreateEventForPronunciationStart();
            JsonSerializerOptions jsonSerializerOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            string jsonString = System.Text.Json.JsonSerializer.Serialize(mixPanelRequest, jsonSerializerOptions);
            // Fire-and-forget analytics: neither the dialog nor the edit waits on it, and a
            // failure is not observed here.
            _ = Task.Run(() => APIHelper.PostMixPanelEventsAsync(jsonString));
            
            // Existing Pronunciation click
            PronunciationTextBlock pronunciationTextBlock = (PronunciationTextBlock)sender;
            InlineUIContainer inlineUI = (InlineUIContainer)pronunciationTextBlock.Parent;
            var subBlockControl = (SubBlockControl)inlineUI.DataContext;
            (_, string blockId, string subBlockId) = CommonCode.ExtractSubBlockControlIds(subBlockControl.Name);
            PhraseProperty phraseProperty = new PhraseProperty();
            phraseProperty.Text = pronunciationTextBlock.Text;
            phraseProperty.Alt = pronunciationTextBlock.Alt;
            phraseProperty.SayAs = pronunciationTextBlock.SayAs;
            Globals context = CurrentContext.Get();
            PronunciationDialog view = new PronunciationDialog(context.Project.Blocks.Find(f => f.BlockId == blockId).Voice.VoiceId, phraseProperty);
            view.SubBlockId = subBlockId;
            WindowInteropHelper helper2 = new WindowInteropHelper(view);
            int hWnd = melvebex.Globals.ThisAddIn.Application.ActiveWindow.HWND;
            // Owning the dialog by the presentation window keeps it on top of that window while it
            // is modal.
            helper2.Owner = (IntPtr)hWnd;

            // To black out main window
            DialogBackGround dimOverlay = new DialogBackGround();
            dimOverlay.Show();

            // The overlay must be closed after ShowDialog returns whatever the result, or the
            // window stays dimmed.
            bool? result = view.ShowDialog();

            // To Un-black out main window
            dimOverlay.Close();

            // Cancel or close returns false or null, so nothing changes and nothing is synced.
            if (result == true)
            {
                // Old pronunciation updated using new one
                UpdateExistingPronunciation(inlineUI, ref view);

                // Call Sync API
                await SyncSubBlockProperties(blockId, subBlockId, subBlockControl.SubBlockText.Document);

                // Create paragraph
                Paragraph paragraph = CreateParagraph(context.Project.Blocks.Find(f => f.BlockId == blockId).SubBlocks.Find(f => f.SubBlockId == subBlockId).PhrasePropertiesList);

                // Update richtext box
                subBlockControl.SubBlockText.Document.Blocks.Clear();
                subBlockControl.SubBlockText.Document.Blocks.Add(paragraph);
            }
        }

        /// <summary>
        /// Delete turns the marked word back into a plain Run in place; any other state updates Alt
        /// and SayAs on the existing block.
        /// </summary>
        private static void UpdateExistingPronunciation(InlineUIContainer inlineUI, ref PronunciationDialog view)
        {
            MixPanelHelper helper = new MixPanelHelper();
            MixPanelRequest mixPanelRequest = null;
            if (view.PronunciationStateEnum == PronunciationStateEnum.Delete)
            {
                // replace pronunciation inline ui element to normal text
                Run run = new Run((inlineUI.Child as PronunciationTextBlock).Text);
                Paragraph paragraph = (Paragraph)inlineUI.Parent;
                paragraph.Inlines.InsertBefore(inlineUI, run);
                paragraph.Inlines.Remove(inlineUI);

                // Mixpanel success Delete Existing
                mixPanelRequest = helper.CreateEventForPronunciationSuccess(StringConstants.MPE_PRONUNCIATION_LEVEL_VALUE_SUBBLOCK, StringConstants.MPE_DELETE, view.MixpanelActionType);
            }
            else
            {
                var pronunciationTextBlock = (inlineUI.Child as PronunciationTextBlock);
                // A null Alt would make the phrase read as plain text in IsThisNormalText, so an
                // empty string keeps it a pronunciation.
                pronunciationTextBlock.Alt = view.SelectedAlt ?? "";
                pronunciationTextBlock.SayAs = view.SayAs;
                // Mixpanel success Update Existing
                mixPanelRequest = helper.CreateEventForPronunciationSuccess(StringConstants.MPE_PRONUNCIATION_LEVEL_VALUE_SUBBLOCK, StringConstants.MPE_UPDATE, view.MixpanelActionType);
            }
            JsonSerializerOptions jsonSerializerOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            string jsonString = System.Text.Json.JsonSerializer.Serialize(mixPanelRequest, jsonSerializerOptions);
            _ = Task.Run(() => APIHelper.PostMixPanelEventsAsync(jsonString));
        }

        /// <summary>
        /// Converts the document into phrases, merging adjacent plain runs with a space. Unlike
        /// SyncSubBlockProperties, it does not trim runs and it merges across paragraphs into one
        /// list.
        /// </summary>
        public static List<PhraseProperty> GetPhrasePropertyList(FlowDocument flowDocument)
        {
            List<PhraseProperty> phrasePropertyList = new List<PhraseProperty>();
            foreach (Block block in flowDocument.Blocks)
            {
                if (block is Paragraph paragraph)
                {
                    foreach (Inline inline in paragraph.Inlines)
                    {
                        if (inline is Run run)
                        {
                            // Separator runs holding exactly one space, as added by
                            // CreateParagraph, are skipped. Other whitespace runs are kept.
                            if (run.Text != " ")
                            {
                                // Append normal text
                                if (phrasePropertyList.Count > 0)
                                {
                                    // Concatenate with last alt text
                                    if (phrasePropertyList.ElementAt(phrasePropertyList.Count - 1).Alt == null && !phrasePropertyList.ElementAt(phrasePropertyList.Count - 1).IsPause)
                                    {
                                        phrasePropertyList.ElementAt(phrasePropertyList.Count - 1).Text = phrasePropertyList.ElementAt(phrasePropertyList.Count - 1).Text + " " + run.Text;
                                    }
                                    // Create new normal text object
                                    else
                                    {
                                        PhraseProperty phraseProperty = new PhraseProperty();
                                        phraseProperty.Alt = null;
                                        phraseProperty.Text = run.Text;
                                        phrasePropertyList.Add(phraseProperty);
                                    }
                                }
                                else // No Previous object
                                {
                                    PhraseProperty phraseProperty = new PhraseProperty();
                                    phraseProperty.Alt = null;
                                    phraseProperty.Text = run.Text;
                                    phrasePropertyList.Add(phraseProperty);
                                }
                            }
                        }
                        else if (inline is InlineUIContainer inlineUIContainer)
                        {
                            // Every container not tagged "Pronunciation" is read as a pause, so
                            // its child must be a TextBlock.
                            if (inlineUIContainer.Tag as string == StringConstants.TAG_PRONUNCIATION)
                            {
                                // Add pronunciation text
                                PronunciationTextBlock pronunciationTextBlock = inlineUIContainer.Child as PronunciationTextBlock;
                                PhraseProperty phraseProperty = new PhraseProperty();
                                phraseProperty.Alt = pronunciationTextBlock.Alt;
                                phraseProperty.Text = pronunciationTextBlock.Text;
                                phraseProperty.SayAs = pronunciationTextBlock.SayAs;
                                phrasePropertyList.Add(phraseProperty);
                            }
                            else
                            {
                                // Add pause
                                TextBlock pauseTextBlock = inlineUIContainer.Child as TextBlock;
                                PhraseProperty phraseProperty = new PhraseProperty();
                                phraseProperty.Text = pauseTextBlock.Text;
                                phraseProperty.IsPause = true;
                                phrasePropertyList.Add(phraseProperty);
                            }
                        }
                    }
                }
            }
            return phrasePropertyList;
        }

        public static int GetCharacterCount(List<PhraseProperty> phraseProperties)
        {
            // Whitespace-only phrases are left out of the count; other phrases count every
            // character, including inner spaces. The sum is never negative, so the check below
            // never fires.
            var response = phraseProperties.Where(p => !string.IsNullOrWhiteSpace(p.Text)).Sum(p => p.Text.Length);
            if (response < 0)
                response = 0;
            return response;
        }

        public static string GetTextFromPhraseProperties(List<PhraseProperty> phraseProperties)
        {
            var words = new StringBuilder();

            // Iterate over the PhraseProperty objects
            foreach (PhraseProperty phrase in phraseProperties)
            {
                if (IsThisNormalText(phrase) || IsThisPronunciationText(phrase))
                {
                    words.Append(phrase.Text + " ");
                }
            }

            // Join the words into a single string with spaces between them
            string result = words.ToString().Trim();
            // Returns at most the first 20 characters of the joined plain and pronunciation text;
            // pauses are left out.
            return result.Substring(0, Math.Min(result.Length, 20));
        }

        /// <summary>
        /// Rebuilds a paragraph from phrases, with single-space Runs between them. A null list
        /// yields an empty paragraph.
        /// </summary>
        public static Paragraph CreateParagraph(List<PhraseProperty> phrasePropertiesList)
        {
            // Create Paragraph
            Paragraph paragraph = new Paragraph();
            if (phrasePropertiesList == null)
                return paragraph;
            bool isFirst = true;
            foreach (PhraseProperty phraseProperty in phrasePropertiesList)
            {
                // Add space after every phrase
                if (!isFirst)
                    paragraph.Inlines.Add(new Run(" "));
                // Before a plain-text phrase, the separator space is folded into the text itself,
                // so plain runs never sit beside a lone " " run.
                if (IsThisNormalText(phraseProperty))
                {
                    var normaltext = phraseProperty.Text;
                    normaltext=normaltext.Trim();
                    // if last inline is space then remove it and add itt at beginning of second string
                    if (paragraph.Inlines.Count > 0)
                    {
                        if (paragraph.Inlines.Last() is Run run)
                        {
                            if (run.Text == " ")
                            {
                                paragraph.Inlines.Remove(run);
                                // add it at beginning of second string
                                normaltext = normaltext.Insert(0, " ");
                            }
                        }
                    }
                    Run runNormal = new Run(normaltext);
                    paragraph.Inlines.Add(runNormal);
                }
                else if (IsThisPauseText(phraseProperty))
                {
                    // create pause text block
                    TextBlock pauseTextBlock = new TextBlock
                    {
                        Text = phraseProperty.Text,
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#005EFF"))
                    };
                    InlineUIContainer inlineNormaltextUI = new InlineUIContainer(pauseTextBlock);
                    inlineNormaltextUI.Tag = StringConstants.TAG_PAUSE;
                    paragraph.Inlines.Add(inlineNormaltextUI);
                }
                else if (IsThisPronunciationText(phraseProperty))
                {
                    // create pronunication text block
                    PronunciationTextBlock pronunciationTextBlock = new PronunciationTextBlock
                    {
                        Text = phraseProperty.Text,
                        Alt = phraseProperty.Alt,
                        SayAs = phraseProperty.SayAs
                    };
                    // Attach click event handler
                    pronunciationTextBlock.ButtonExistingPronunciationClick += ButtonExistingPronunciationClick;
                    // The container tags "Pronunciation" and "Pause" are what
                    // GetPhrasePropertyList and SyncSubBlockProperties use to read the phrases
                    // back.
                    InlineUIContainer inlinePronunciationUI = new InlineUIContainer(pronunciationTextBlock);
                    inlinePronunciationUI.Tag = StringConstants.TAG_PRONUNCIATION;
                    inlinePronunciationUI.Cursor = Cursors.Hand;
                    paragraph.Inlines.Add(inlinePronunciationUI);
                }
                isFirst = false;
            }
            return paragraph;
        }

        /// <summary>
        /// The three checks overlap. A pause with Alt set counts as a pronunciation, and a
        /// non-pause with Alt set but Text null matches none of them.
        /// </summary>
        public static bool IsThisNormalText(PhraseProperty phraseProperty)
        {
            bool response = false;
            if (phraseProperty.Alt == null && !phraseProperty.IsPause)
            {
                response = true;
            }
            return response;
        }

        public static bool IsThisPauseText(PhraseProperty phraseProperty)
        {
            bool response = false;
            if (phraseProperty.Alt == null && phraseProperty.IsPause)
            {
                response = true;
            }
            return response;
        }

        public static bool IsThisPronunciationText(PhraseProperty phraseProperty)
        {
            bool response = false;
            if (phraseProperty.Alt != null && phraseProperty.Text != null)
            {
                response = true;
            }
            return response;
        }

        /// <summary>
        /// Each paragraph overwrites the stored phrase list and is synced on its own, so with
        /// several paragraphs the last one wins locally.
        /// </summary>
        public static async Task SyncSubBlockProperties(string blockId, string subBlockId, FlowDocument flowDocument)
        {
            foreach (Block block in flowDocument.Blocks)
            {
                List<PhraseProperty> phrasePropertiesList = new List<PhraseProperty>();

                if (block is Paragraph paragraph)
                {
                    foreach (Inline inline in paragraph.Inlines)
                    {
                        if (inline is Run run)
                        {
                            // Whitespace-only runs are dropped and the rest are trimmed, then
                            // adjacent plain runs are joined with one space.
                            if (!string.IsNullOrWhiteSpace(run.Text))
                            {
                                string normalText = run.Text.Trim();
                                // Append normal text
                                if (phrasePropertiesList.Count > 0)
                                {
                                    // Concatenate with last alt text
                                    if (IsThisNormalText(phrasePropertiesList.Last()))
                                    {
                                        phrasePropertiesList.Last().Text = phrasePropertiesList.Last().Text + " " + normalText;
                                    }
                                    // Create new normal text object
                                    else
                                    {
                                        PhraseProperty phraseProperty = new PhraseProperty();
                                        phraseProperty.Alt = null;
                                        phraseProperty.Text = normalText;
                                        phrasePropertiesList.Add(phraseProperty);
                                    }
                                }
                                else // No Previous object
                                {
                                    PhraseProperty phraseProperty = new PhraseProperty();
                                    phraseProperty.Alt = null;
                                    phraseProperty.Text = normalText;
                                    phrasePropertiesList.Add(phraseProperty);
                                }
                            }
                        }
                        else if (inline is InlineUIContainer inlineUIContainer)
                        {
                            if (inlineUIContainer.Tag as string == StringConstants.TAG_PRONUNCIATION)
                            {
                                // Add pronunciation text
                                PronunciationTextBlock pronunciationTextBlock = inlineUIContainer.Child as PronunciationTextBlock;
                                PhraseProperty phraseProperty = new PhraseProperty();
                                phraseProperty.Alt = pronunciationTextBlock.Alt;
                                phraseProperty.Text = pronunciationTextBlock.Text;
                                phraseProperty.SayAs = pronunciationTextBlock.SayAs;
                                phrasePropertiesList.Add(phraseProperty);
                            }
                            else
                            {
                                // Add pause
                                TextBlock pauseTextBlock = inlineUIContainer.Child as TextBlock;
                                PhraseProperty phraseProperty = new PhraseProperty();
                                phraseProperty.Text = pauseTextBlock.Text;
                                phraseProperty.IsPause = true;
                                phrasePropertiesList.Add(phraseProperty);
                            }
                        }
                    }
                }
                CurrentContext.Get().Project.Blocks.Find(f => f.BlockId == blockId).SubBlocks.Find(f => f.SubBlockId == subBlockId).PhrasePropertiesList = phrasePropertiesList;
                Dictionary<string, SubBlockProperties> subBlockPropertyMap = CreateSubBlockPropertyMap(subBlockId, phrasePropertiesList);
                // Make HTTP Request to Sync API for each sub block
                JsonSerializerOptions jsonSerializerOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                // Non-OK responses go to HandleHttpErrors, and the loop still moves on to the next
                // paragraph.
                HttpResponse syncBlockResponse = await APIHelper.SyncSubBlockProperties(System.Text.Json.JsonSerializer.Serialize(subBlockPropertyMap, jsonSerializerOptions));
                if (System.Net.HttpStatusCode.OK != syncBlockResponse.StatusCode)
                {
                    CommonCode.HandleHttpErrors(syncBlockResponse);
                }
            }
        }

        /// <summary>
        /// Builds a one-entry map keyed by the sub-block id, marking the phrases as an UPSERT of
        /// TEXT type.
        /// </summary>
        public static Dictionary<string, SubBlockProperties> CreateSubBlockPropertyMap(string subBlockId, List<PhraseProperty> phrasePropertyList)
        {
            Dictionary<string, SubBlockProperties> subBlockPropertyMap = new Dictionary<string, SubBlockProperties>();
            SubBlockProperties subBlockProperties = new SubBlockProperties
            {
                Action=Action.UPSERT,
                ParaType = ParaType.TEXT,
                PhrasePropertiesList = phrasePropertyList
            };
            subBlockPropertyMap.Add(subBlockId, subBlockProperties);
            return subBlockPropertyMap;
        }

        internal static void UpdateRichTextBox(RichTextBox subBlockText, List<PhraseProperty> phrasePropertyList)
        {
            Paragraph paragraph = CreateParagraph(phrasePropertyList);
            //Update panel UI
            subBlockText.Document.Blocks.Clear();
            subBlockText.Document.Blocks.Add(paragraph);
            // Puts the caret after the rebuilt content, since clearing the blocks moves it.
            subBlockText.CaretPosition = subBlockText.Document.ContentEnd;
        }
    }
}
