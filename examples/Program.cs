using System;
using System.Linq;
using Microsoft.Office.Tools.Ribbon;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace SoldevikExample
{
    /// <summary>
    /// Plays PowerPoint's part: opens a presentation with slides and speaker notes, loads the add-in
    /// as the host does, loads its ribbon, clicks "Launch Soldevik" and runs the message loop.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Stands in for the host's service provider: it answers only for the PowerPoint
        /// Application type and returns null for every other service type.
        /// </summary>
        private class HostServices : IServiceProvider
        {
            private readonly PowerPoint.Application application;

            public HostServices(PowerPoint.Application application)
            {
                this.application = application;
            }

            public object GetService(Type serviceType) => serviceType == typeof(PowerPoint.Application) ? application : null;
        }

        [STAThread]
        private static void Main()
        {
            var application = new PowerPoint.Application();
            var presentation = application.Presentations.Open("Product launch.pptx");
            string[] notes =
            {
                "Welcome everyone to the launch of Soldevik.",
                "Here is what is new this quarter: faster renders and more voices.",
                ""
            };
            // Each note gets a new text slide, inserted at positions 1, 2 and 3 in order. The last
            // note is blank, so one slide has no speaker notes.
            for (int i = 0; i < notes.Length; i++)
            {
                var slide = presentation.Slides.Add(i + 1, PowerPoint.PpSlideLayout.ppLayoutText);
                // FetchSpeakerNotesPage.GetSpeakerNotes reads this same placeholder, so these are
                // the notes the add-in fetches.
                slide.NotesPage.Shapes.Placeholders[2].TextFrame.TextRange.Text = notes[i];
            }

            var addIn = new melvebex.ThisAddIn(new Microsoft.Office.Tools.Factory(), new HostServices(application));
            RibbonBase[] ribbons = addIn.Load().Cast<RibbonBase>().ToArray();
            // Each ribbon runs its Load, as the host would, before its buttons are looked up and
            // clicked.
            foreach (RibbonBase ribbon in ribbons)
            {
                ribbon.PerformLoad();
            }
            // First throws if no ribbon has a button with this label.
            RibbonButton launch = ribbons.SelectMany(r => r.Tabs).SelectMany(t => t.Groups).SelectMany(g => g.Items)
                .OfType<RibbonButton>().First(b => b.Label == "Launch Soldevik");
            launch.PerformClick();

            // Blocks until the presentation window's loop ends; only then is the add-in unloaded.
            System.Windows.Forms.Application.Run(application.ActiveWindow.HostWindow);
            addIn.Unload();
        }
    }
}
