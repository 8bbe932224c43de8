// Stand-in for the VSTO ribbon runtime (Microsoft.Office.Tools.Ribbon), which cannot be had here:
// what a designer-generated ribbon uses, plus PerformLoad and PerformClick so the host can raise
// the ribbon's Load and a button's Click.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonUIEventArgs : EventArgs
    {
    }

    public class RibbonControlEventArgs : EventArgs
    {
    }

    public enum RibbonControlIdType
    {
        /// <summary>
        /// Only Office is defined in this stub; the VSTO enum also has Custom.
        /// </summary>
        Office
    }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }
    }

    public interface IRibbonExtension
    {
    }

    public class RibbonFactory
    {
        internal List<IRibbonExtension> Ribbons { get; } = new List<IRibbonExtension>();

        public RibbonTab CreateRibbonTab() => new RibbonTab();

        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();

        public RibbonButton CreateRibbonButton() => new RibbonButton();
    }

    public abstract class RibbonComponent : Component
    {
        public string Name { get; set; }

        /// <summary>
        /// SuspendLayout, ResumeLayout and PerformLayout have empty bodies in this stub, so unlike
        /// VSTO they affect no layout.
        /// </summary>
        public void SuspendLayout()
        {
        }

        public void ResumeLayout(bool performLayout)
        {
        }

        public void PerformLayout()
        {
        }
    }

    public abstract class RibbonControl : RibbonComponent
    {
        public string Label { get; set; }
    }

    public class RibbonTab : RibbonControl
    {
        public RibbonControlId ControlId { get; } = new RibbonControlId();

        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup : RibbonControl
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonButton : RibbonControl
    {
        public Core.RibbonControlSize ControlSize { get; set; }

        public System.Drawing.Image Image { get; set; }

        public bool ShowImage { get; set; }

        public event RibbonControlEventHandler Click;

        /// <summary>
        /// Host side: the user clicks the button.
        /// </summary>
        public void PerformClick() => Click?.Invoke(this, new RibbonControlEventArgs());
    }

    /// <summary>
    /// Base of a designer-generated ribbon.
    /// </summary>
    public class RibbonBase : RibbonComponent, IRibbonExtension
    {
        public RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            factory.Ribbons.Add(this);
        }

        public RibbonFactory Factory { get; }

        public string RibbonType { get; set; }

        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        public event RibbonUIEventHandler Load;

        /// <summary>
        /// Host side: the ribbon is loaded into the window.
        /// </summary>
        public void PerformLoad() => Load?.Invoke(this, new RibbonUIEventArgs());
    }

    public class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;

        public RibbonCollectionBase(RibbonFactory factory)
        {
            this.factory = factory;
        }

        protected T GetRibbon<T>() where T : IRibbonExtension
        {
            foreach (var ribbon in factory.Ribbons)
            {
                if (ribbon is T found)
                {
                    return found;
                }
            }
            return default;
        }
    }
}
