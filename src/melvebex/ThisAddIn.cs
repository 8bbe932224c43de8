/*
 * Sets up the PowerPoint add-in and gives each presentation its own context and task pane.
 * Initialize takes the host application and a task pane collection, then hooks Startup and
 * Shutdown. Startup starts logging and ensures a WPF application with the shared resources exists.
 * It then follows new, opened and closed presentations and adds those already open. Closing a
 * presentation drops its context and every task pane whose window belongs to it. Shutdown flushes
 * the log.
 */
using System;
using System.Windows.Threading;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace melvebex
{
    public partial class ThisAddIn : AddInBase
    {
        internal PowerPoint.Application Application;
        internal CustomTaskPaneCollection CustomTaskPanes;

        public ThisAddIn(Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider)
        {
            Globals.Factory = factory;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Application is set here, before Startup, whose handler subscribes to its events and
            // walks its presentations.
            Application = GetHostItem<PowerPoint.Application>();
            CustomTaskPanes = Factory.CreateCustomTaskPaneCollection();
            Globals.ThisAddIn = this;
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        protected override IRibbonExtension[] CreateRibbonObjects()
        {
            return new IRibbonExtension[] { new SoldevikRibbon() };
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            // The logger comes first so that the LOG_FUNCTION calls that follow are recorded.
            Soldevik.Globals.InitializeLogger();
            Soldevik.Globals.LOG_FUNCTION();

            // PowerPoint runs no WPF application of its own; one is made so that pages, controls
            // and dialogs all find the shared resources through Application.Current.
            if (System.Windows.Application.Current == null)
            {
                // Constructing it makes it Application.Current; OnExplicitShutdown keeps it alive
                // when the last WPF window closes, since only Shutdown would end it.
                new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };
            }
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(new Resources.SharedResources());

            Application.AfterNewPresentation += AddPresentation;
            Application.PresentationOpen += AddPresentation;
            Application.PresentationClose += RemovePresentation;
            // Presentations open before the add-in loaded raise no open event, so they are added
            // by hand.
            foreach (PowerPoint.Presentation presentation in Application.Presentations)
            {
                AddPresentation(presentation);
            }
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            Serilog.Log.CloseAndFlush();
        }

        /// <summary>
        /// Each presentation gets its own context and its own task pane in its window.
        /// </summary>
        private void AddPresentation(PowerPoint.Presentation presentation)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // Only the first window gets the task pane.
            PowerPoint.DocumentWindow window = presentation.Windows[1];

            // The session reads its ids from the active presentation's document properties.
            if (Application.ActivePresentation != presentation)
            {
                window.Activate();
            }

            Soldevik.Globals globals = new Soldevik.Globals
            {
                ThisPresentation = presentation,
                Dispatcher = Dispatcher.CurrentDispatcher
            };
            globals.InitializeSession();
            // The TTS manager is built from the session, so the session must be initialized first.
            globals.InitializeTTSManager(globals.Session);
            Soldevik.CurrentContext.Add(presentation, globals);

            // The pane titled "Soldevik" is bound to this window; the control keeps the window so
            // RemovePresentation can match the pane to its presentation.
            CustomTaskPanes.Add(new StudioProjectTaskPane { Window = window }, "Soldevik", window);
        }

        private void RemovePresentation(PowerPoint.Presentation presentation)
        {
            Soldevik.Globals.LOG_FUNCTION();
            Soldevik.CurrentContext.Remove(presentation);
            // Walking down from Count means a removal never shifts a pane not yet checked. With
            // panes A and B both matching, i = 2 removes B and i = 1 removes A.
            for (int i = CustomTaskPanes.Count; i > 0; i--)
            {
                CustomTaskPane taskPane = CustomTaskPanes[i - 1];
                // The `as` cast with `?.` skips panes holding any other control.
                if ((taskPane.Control as StudioProjectTaskPane)?.Window.Presentation == presentation)
                {
                    CustomTaskPanes.Remove(taskPane);
                }
            }
        }
    }
}
