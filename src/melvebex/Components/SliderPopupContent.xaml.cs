using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace melvebex.Components
{
    /// <summary>
    /// A slider in a popup. ValueUpdated is raised when the user changes the value (once at the
    /// end of a drag), not when SliderValue is set from code.
    /// </summary>
    public partial class SliderPopupContent : UserControl
    {
        private bool IsSettingValue;
        private bool IsDragging;

        public event Action ValueUpdated;

        public SliderPopupContent()
        {
            InitializeComponent();
        }

        public double SliderValue
        {
            get => Slider.Value;
            set
            {
                IsSettingValue = true;
                Slider.Value = value;
                IsSettingValue = false;
            }
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsSettingValue && !IsDragging)
            {
                ValueUpdated?.Invoke();
            }
        }

        private void Slider_DragStarted(object sender, DragStartedEventArgs e)
        {
            IsDragging = true;
        }

        private void Slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            IsDragging = false;
            ValueUpdated?.Invoke();
        }
    }
}
