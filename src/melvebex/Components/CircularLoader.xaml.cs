using System.Windows.Controls;
using System.Windows.Media;

namespace melvebex.Components
{
    /// <summary>
    /// A spinning arc shown while something loads.
    /// </summary>
    public partial class CircularLoader : UserControl
    {
        public CircularLoader()
        {
            InitializeComponent();
        }

        public Brush SpinnerColor
        {
            get => Spinner.Stroke;
            set => Spinner.Stroke = value;
        }
    }
}
