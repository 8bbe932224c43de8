using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace melvebex.Components
{
    /// <summary>
    /// A spinning arc shown while something loads.
    /// </summary>
    public partial class CircularLoader : UserControl
    {
        /// <summary>
        /// A dependency property, so XAML can set it with a DynamicResource.
        /// </summary>
        public static readonly DependencyProperty SpinnerColorProperty = DependencyProperty.Register(
            nameof(SpinnerColor), typeof(Brush), typeof(CircularLoader),
            new PropertyMetadata(Brushes.Gray, (d, e) => ((CircularLoader)d).Spinner.Stroke = (Brush)e.NewValue));

        public CircularLoader()
        {
            InitializeComponent();
        }

        public Brush SpinnerColor
        {
            get => (Brush)GetValue(SpinnerColorProperty);
            set => SetValue(SpinnerColorProperty, value);
        }
    }
}
