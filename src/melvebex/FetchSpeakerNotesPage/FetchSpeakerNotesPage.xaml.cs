/*
 * Builds a new project's first blocks from the open presentation. Either button stores in the
 * shared context whether speaker notes are wanted, then CreateBlocks walks the slides and makes
 * one block with a single sub-block for each slide, tagging each slide with its block id and
 * collecting block and sub-block properties. These are sent to the service in four chained calls,
 * and each call runs only after the one before it returned OK. Whatever the sync result, an
 * analytics event is posted, the new-project flag is cleared and the editor is reset and navigated
 * to.
 */
using Soldevik;
using System.Collections.Generic;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace melvebex.FetchSpeakerNotesPage
{
    /// <summary>
    /// Shown for a new project: one block per slide, each with one sub-block holding the slide's
    /// speaker notes (or empty), the slides tagged with their block, all synced, then the editor.
    /// </summary>
    public partial class FetchSpeakerNotesPage : UserControl
    {
        public FetchSpeakerNotesPage()
        {
            InitializeComponent();
            Soldevik.Globals.LOG_FUNCTION();
        }

        private async void ButtonFetchSpeakerNotes_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // The flag is stored before CreateBlocks, which reads it back for every slide's text
            // and for the analytics value.
            CurrentContext.Get().FetchSpeakerNotes = true;
            await CreateBlocks();
        }

        private async void ButtonSkip_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // Skipping still creates every block and sub-block; their phrase text is just "".
            CurrentContext.Get().FetchSpeakerNotes = false;
            await CreateBlocks();
        }

        /// <summary>
        /// The speaker notes of a slide on one line; line breaks in the notes become spaces.
        /// </summary>
        internal static string GetSpeakerNotes(PowerPoint.Slide slide)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // Placeholders is a 1-based COM collection, so index 2 is the notes page's second
            // placeholder, read here as the notes text.
            string notes = slide.NotesPage.Shapes.Placeholders[2].TextFrame.TextRange.Text;
            // Every whitespace run, line breaks and tabs included, becomes one space and the ends
            // are trimmed: "Intro\r\n\r\n  next " gives "Intro next", and null text gives "".
            return Regex.Replace(notes ?? "", @"\s+", " ").Trim();
        }

        private async Task CreateBlocks()
        {
            Soldevik.Globals.LOG_FUNCTION();
            Soldevik.Globals globals = CurrentContext.Get();
            // Nothing here hides the loader again; the page is left by navigation at the end.
            GridCircularLoader.Visibility = Visibility.Visible;

            var blockProperties = new Dictionary<string, BlockProperties>();
            var subBlockProperties = new Dictionary<string, SubBlockProperties>();
            // Each pass creates fresh ids, so the dictionaries below never see a duplicate key
            // unless the id generators repeat one, in which case Add throws.
            foreach (PowerPoint.Slide slide in globals.ThisPresentation.Slides)
            {
                string blockId = CommonCode.GetBlockID();
                string subBlockId = CommonCode.GetSubBlockId();
                string text = globals.FetchSpeakerNotes ? GetSpeakerNotes(slide) : "";

                BlockV2 block = CommonCode.CreateBlock(blockId);
                block.SubBlocks.Add(CommonCode.CreateSubBlock(subBlockId, new List<PhraseProperty> { new PhraseProperty { Text = text } }));
                globals.Project.Blocks.Add(block);
                // The tag pairs the slide's SlideID with the block id; the editor's FindSlide
                // reads it back to link a block to its slide.
                slide.Tags.Add(StringConstants.TAG_BLOCK_ID, CommonCode.CreateSlideIdTag(slide.SlideID, blockId));

                blockProperties.Add(blockId, CommonCode.CreateBlockProperties(block));
                subBlockProperties.Add(subBlockId, CommonCode.CreateSubBlockProperties(text));
            }

            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            // Web defaults serialize property names in camelCase.
            HttpResponse response = await APIHelper.SyncOrderBlock(JsonSerializer.Serialize(CommonCode.GetListOfBlockIds(), options));
            if (HttpStatusCode.OK == response.StatusCode)
            {
                response = await APIHelper.SyncBlockProperties(JsonSerializer.Serialize(blockProperties, options));
            }
            // Once a call fails, response keeps that failed result, the remaining calls are
            // skipped and the error handler below runs once.
            if (HttpStatusCode.OK == response.StatusCode)
            {
                response = await APIHelper.SyncSubBlockOrder(JsonSerializer.Serialize(CommonCode.GetAllBlockIdSubBlockIdsMap(), options));
            }
            if (HttpStatusCode.OK == response.StatusCode)
            {
                response = await APIHelper.SyncSubBlockProperties(JsonSerializer.Serialize(subBlockProperties, options));
            }
            if (HttpStatusCode.OK != response.StatusCode)
            {
                CommonCode.HandleHttpErrors(response);
            }

            // Posted whether or not the syncs succeeded; "Yes" or "No" follows the stored flag.
            TaskPaneControl.PostMixPanelEvent(new MixPanelHelper().CreateEventForFetchSpeakerNotes(globals.FetchSpeakerNotes ? "Yes" : "No", StringConstants.MPE_ENTRY_POINT_NEW_FILE));

            // Reset empties the editor's list, and TaskPaneControl_Loaded rebuilds it from the
            // project only when it finds the list empty.
            globals.NewProject = false;
            globals.TaskPaneControl.Reset();
            globals.NavigationService.NavigateTo(globals.TaskPaneControl);
        }
    }
}
