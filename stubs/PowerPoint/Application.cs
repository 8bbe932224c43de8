// Stand-in for the PowerPoint interop (Microsoft.Office.Interop.PowerPoint), which cannot be had
// here. Plain in-memory objects with only the members the add-in and the example call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.PowerPoint
{
    public delegate void EApplication_PresentationOpenEventHandler(Presentation Pres);
    public delegate void EApplication_AfterNewPresentationEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationCloseEventHandler(Presentation Pres);

    public enum PpSlideLayout
    {
        ppLayoutText = 2
    }

    /// <summary>
    /// The running PowerPoint: its presentations, the active one and its window, and the
    /// presentation events an add-in subscribes to.
    /// </summary>
    public class Application
    {
        public Application()
        {
            Presentations = new Presentations(this);
        }

        public event EApplication_PresentationOpenEventHandler PresentationOpen;
        public event EApplication_AfterNewPresentationEventHandler AfterNewPresentation;
        public event EApplication_PresentationCloseEventHandler PresentationClose;

        public Presentations Presentations { get; }

        public Presentation ActivePresentation { get; internal set; }

        public DocumentWindow ActiveWindow => ActivePresentation?.Windows[1];

        internal void RaiseAfterNewPresentation(Presentation presentation) => AfterNewPresentation?.Invoke(presentation);

        internal void RaisePresentationOpen(Presentation presentation) => PresentationOpen?.Invoke(presentation);
    }

    public class Presentations : IEnumerable
    {
        private readonly Application application;
        private readonly List<Presentation> items = new List<Presentation>();

        internal Presentations(Application application)
        {
            this.application = application;
        }

        public int Count => items.Count;

        /// <summary>
        /// A new presentation becomes the active one, then AfterNewPresentation is raised.
        /// </summary>
        public Presentation Add(Core.MsoTriState WithWindow = Core.MsoTriState.msoTrue)
        {
            var presentation = new Presentation(application, $"Presentation{items.Count + 1}");
            items.Add(presentation);
            application.ActivePresentation = presentation;
            application.RaiseAfterNewPresentation(presentation);
            return presentation;
        }

        /// <summary>
        /// Opens a presentation by file name (the file itself is not read), makes it active and
        /// raises PresentationOpen.
        /// </summary>
        public Presentation Open(string FileName)
        {
            var presentation = new Presentation(application, System.IO.Path.GetFileName(FileName));
            items.Add(presentation);
            application.ActivePresentation = presentation;
            application.RaisePresentationOpen(presentation);
            return presentation;
        }

        public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();
    }

    public class Presentation
    {
        internal Presentation(Application application, string name)
        {
            Name = name;
            Slides = new Slides();
            CustomDocumentProperties = new Core.DocumentProperties();
            Windows = new DocumentWindows(new DocumentWindow(application, this));
        }

        public string Name { get; }

        public Slides Slides { get; }

        /// <summary>
        /// Late-bound in the real interop, hence object; always the same collection.
        /// </summary>
        public object CustomDocumentProperties { get; }

        public DocumentWindows Windows { get; }
    }

    public class DocumentWindows
    {
        private readonly DocumentWindow window;

        internal DocumentWindows(DocumentWindow window)
        {
            this.window = window;
        }

        public DocumentWindow this[int index] => index == 1 ? window : throw new System.ArgumentOutOfRangeException(nameof(index));
    }

    /// <summary>
    /// The presentation's window. Its handle belongs to a plain Windows Forms window that plays
    /// PowerPoint's frame: dialogs are owned by it and task panes dock into it.
    /// </summary>
    public class DocumentWindow
    {
        private readonly Application application;
        private System.Windows.Forms.Form hostWindow;

        internal DocumentWindow(Application application, Presentation presentation)
        {
            this.application = application;
            Presentation = presentation;
        }

        public Presentation Presentation { get; }

        public int HWND => HostWindow.Handle.ToInt32();

        public void Activate()
        {
            application.ActivePresentation = Presentation;
            hostWindow?.Activate();
        }

        /// <summary>
        /// Not part of PowerPoint's interop: the frame the host shows for this window.
        /// </summary>
        public System.Windows.Forms.Form HostWindow
        {
            get
            {
                if (hostWindow == null)
                {
                    hostWindow = new System.Windows.Forms.Form { Text = Presentation.Name, Width = 1200, Height = 800 };
                }
                return hostWindow;
            }
        }
    }
}
