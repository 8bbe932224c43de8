namespace melvebex
{
    partial class SoldevikRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        
        private System.ComponentModel.IContainer components;

        public SoldevikRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            this.InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoldevikRibbon));
            this.tab1 = this.Factory.CreateRibbonTab();
            this.group1 = this.Factory.CreateRibbonGroup();
            this.ButtonLaunchSoldevik = this.Factory.CreateRibbonButton();
            this.ButtonHelp = this.Factory.CreateRibbonButton();
            this.tab1.SuspendLayout();
            this.group1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tab1
            // 
            this.tab1.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.tab1.Groups.Add(this.group1);
            this.tab1.Label = "Soldevik";
            this.tab1.Name = "tab1";
            // 
            // group1
            // 
            this.group1.Items.Add(this.ButtonLaunchSoldevik);
            this.group1.Items.Add(this.ButtonHelp);
            this.group1.Name = "group1";
            // 
            // ButtonLaunchSoldevik
            // 
            this.ButtonLaunchSoldevik.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.ButtonLaunchSoldevik.Image = ((System.Drawing.Image)(resources.GetObject("ButtonLaunchSoldevik.Image")));
            this.ButtonLaunchSoldevik.Label = "Launch Soldevik";
            this.ButtonLaunchSoldevik.Name = "ButtonLaunchSoldevik";
            this.ButtonLaunchSoldevik.ShowImage = true;
            this.ButtonLaunchSoldevik.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ButtonLaunchSoldevik_Click);
            // 
            // ButtonHelp
            // 
            this.ButtonHelp.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.ButtonHelp.Image = ((System.Drawing.Image)(resources.GetObject("ButtonHelp.Image")));
            this.ButtonHelp.Label = "Help";
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.ShowImage = true;
            this.ButtonHelp.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ButtonHelp_Click);
            // 
            // SoldevikRibbon
            // 
            this.Name = "SoldevikRibbon";
            this.RibbonType = "Microsoft.PowerPoint.Presentation";
            this.Tabs.Add(this.tab1);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.SoldevikRibbon_Load);
            this.tab1.ResumeLayout(false);
            this.tab1.PerformLayout();
            this.group1.ResumeLayout(false);
            this.group1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tab1;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group1;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton ButtonLaunchSoldevik;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton ButtonHelp;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {
        internal SoldevikRibbon SoldevikRibbon
        {
            get { return this.GetRibbon<SoldevikRibbon>(); }
        }

        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory)
            : base(factory)
        {
        }
    }
}
