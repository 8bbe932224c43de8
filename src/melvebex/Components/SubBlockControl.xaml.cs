using System.Windows.Controls;

namespace melvebex.Components
{
    /// <summary>
    /// One sub-block's text in a block. Named SBL_slideId_blockId_subBlockId; the inline
    /// pronunciation elements find it through their DataContext.
    /// </summary>
    public partial class SubBlockControl : UserControl
    {
        public Soldevik.MediaStateEnum MediaState { get; set; }

        public SubBlockControl()
        {
            InitializeComponent();
            DataContext = this;
            MediaState = Soldevik.MediaStateEnum.NOT_RENDERED;
        }
    }
}
