using Microsoft.Office.Interop.PowerPoint;

namespace Soldevik.Tests
{
    /// <summary>
    /// Plays PowerPoint's part for a test: a presentation with slides and speaker notes, and the
    /// add-in holder pointing at it.
    /// </summary>
    internal static class Host
    {
        public static Presentation NewPresentation(params string[] notes)
        {
            var application = new Application();
            var presentation = application.Presentations.Add();
            for (int i = 0; i < notes.Length; i++)
            {
                var slide = presentation.Slides.Add(i + 1, PpSlideLayout.ppLayoutText);
                slide.NotesPage.Shapes.Placeholders[2].TextFrame.TextRange.Text = notes[i];
            }
            melvebex.Globals.ThisAddIn = new melvebex.ThisAddIn(new Microsoft.Office.Tools.Factory(), null) { Application = application };
            return presentation;
        }
    }
}
