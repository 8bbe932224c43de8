// Stand-in for the VSTO runtime (Microsoft.Office.Tools), which cannot be had here: the add-in base
// class and factory, and custom task panes. A visible pane shows its control docked in the host
// window of its presentation, which is the host's part.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Office.Tools
{
    /// <summary>
    /// What the host hands to an add-in: the ribbon factory and new task pane collections.
    /// </summary>
    public class Factory
    {
        private readonly Ribbon.RibbonFactory ribbonFactory = new Ribbon.RibbonFactory();

        public Ribbon.RibbonFactory GetRibbonFactory() => ribbonFactory;

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection() => new CustomTaskPaneCollection();
    }

    /// <summary>
    /// Base of an add-in. The host creates the add-in with a factory and a service provider that
    /// hands out host items (the Application), then calls Load and, at the end, Unload.
    /// </summary>
    public abstract class AddInBase
    {
        private readonly IServiceProvider hostServices;

        protected AddInBase(Factory factory, IServiceProvider serviceProvider)
        {
            Factory = factory;
            hostServices = serviceProvider;
        }

        public Factory Factory { get; }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected T GetHostItem<T>() => (T)hostServices.GetService(typeof(T));

        protected virtual void Initialize()
        {
        }

        protected virtual Ribbon.IRibbonExtension[] CreateRibbonObjects() => new Ribbon.IRibbonExtension[0];

        /// <summary>
        /// Host side: initializes the add-in, creates its ribbons, raises Startup and returns the
        /// ribbons so the host can raise their Load.
        /// </summary>
        public Ribbon.IRibbonExtension[] Load()
        {
            Initialize();
            var ribbons = CreateRibbonObjects();
            Startup?.Invoke(this, EventArgs.Empty);
            return ribbons;
        }

        public void Unload() => Shutdown?.Invoke(this, EventArgs.Empty);
    }

    public class CustomTaskPane
    {
        private readonly object window;
        private bool visible;

        internal CustomTaskPane(UserControl control, string title, object window)
        {
            Control = control;
            Title = title;
            this.window = window;
        }

        public UserControl Control { get; }

        public string Title { get; }

        /// <summary>
        /// Showing the pane docks its control on the right of the window's host frame and shows
        /// the frame.
        /// </summary>
        public bool Visible
        {
            get => visible;
            set
            {
                if (value == visible)
                {
                    return;
                }
                visible = value;
                if (window is Interop.PowerPoint.DocumentWindow documentWindow)
                {
                    var host = documentWindow.HostWindow;
                    Control.Dock = DockStyle.Right;
                    Control.Width = 420;
                    if (visible && !host.Controls.Contains(Control))
                    {
                        host.Controls.Add(Control);
                    }
                    Control.Visible = visible;
                    if (visible && !host.Visible)
                    {
                        host.Show();
                    }
                }
            }
        }
    }

    public class CustomTaskPaneCollection
    {
        private readonly List<CustomTaskPane> items = new List<CustomTaskPane>();

        public int Count => items.Count;

        public CustomTaskPane this[int Index] => items[Index];

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            var pane = new CustomTaskPane(control, title, window);
            items.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            customTaskPane.Visible = false;
            return items.Remove(customTaskPane);
        }
    }
}
