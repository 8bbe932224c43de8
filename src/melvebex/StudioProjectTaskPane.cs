using System.Windows.Forms;
using System.Windows.Forms.Integration;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace melvebex
{
    /// <summary>
    /// The Windows Forms control a custom task pane holds; the WPF task pane lives in its
    /// ElementHost.
    /// </summary>
    public class StudioProjectTaskPane : UserControl
    {
        public PowerPoint.DocumentWindow Window { get; set; }

        public ElementHost WpfElementHost { get; }

        public StudioProjectTaskPane()
        {
            WpfElementHost = new ElementHost { Dock = DockStyle.Fill };
            Controls.Add(WpfElementHost);
        }
    }
}
