using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace melvebex.Dialogs
{
    public partial class MessageBox : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string DialogTitle { get; set; }
        public string Message { get; set; }

        private Visibility cancelButtonVisibility;
        public Visibility CancelButtonVisibility
        {
            get => cancelButtonVisibility;
            set
            {
                cancelButtonVisibility = value;
                // Only this property raises change notification, so its binding follows updates
                // made after the window is shown.
                OnPropertyChanged();
            }
        }

        public string ConfirmButtonText { get; set; } = string.Empty;
        /// <summary>
        /// Empty by default, so the cancel button stays hidden unless the caller gives text.
        /// </summary>
        public string CancelButtonText { get; set; } = string.Empty;

        public MessageBox()
        {
            InitializeComponent();

            // The XAML bindings resolve against this window's own properties.
            DataContext = this;
        }

        /// <summary>
        /// Handles the Loaded event of the Window.
        /// Adjusts the visibility of the cancel button based on whether the cancel button text has content.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after the caller has set the texts. Hidden, unlike Collapsed, keeps the
            // button's space in the layout. CancelButtonText must not be null, or Length throws.
            this.CancelButtonVisibility = this.CancelButtonText.Length > 0 ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Handles the Click event of the ButtonConfirm.
        /// Sets the DialogResult to true and closes the Window.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void ButtonConfirm_Click(object sender, RoutedEventArgs e)
        {
            var window = GetWindow(this);
            if (window != null)
            {
                // ShowDialog returns this value to the caller; setting it requires the window to
                // have been opened with ShowDialog.
                window.DialogResult = true;
                window.Close();
            }
        }

        /// <summary>
        /// Handles the Click event of the ButtonCancel.
        /// Sets the DialogResult to false and closes the Window.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            var window = GetWindow(this);
            if (window != null)
            {
                window.DialogResult = false;
                window.Close();
            }
        }

        /// <summary>
        /// Handles the Click event of the ButtonClose.
        /// Sets the DialogResult to false and closes the Window.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            var window = GetWindow(this);
            if (window != null)
            {
                window.DialogResult = false;
                window.Close();
            }
        }
    }
}
