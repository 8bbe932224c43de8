namespace melvebex.Resources
{
    /// <summary>
    /// Brushes, icons, styles and images that pages, controls and dialogs look up by key.
    /// </summary>
    public partial class SharedResources
    {
        public SharedResources()
        {
            InitializeComponent();
        }
    }
}
