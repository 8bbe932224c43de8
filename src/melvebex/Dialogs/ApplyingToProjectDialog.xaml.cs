/*
 * A confirmation dialog that closes with DialogResult true on Continue and false on Cancel, for
 * its caller to act on.
 */
using System.Windows;
using System.Windows.Controls;

namespace melvebex.Dialogs
{
    public partial class ApplyingToProjectDialog : Window
    {
        public ApplyingToProjectDialog()
        {
            InitializeComponent();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            WindowClose(false);
        }

        private void ButtonContinue_Click(object sender, RoutedEventArgs e)
        {
            WindowClose(true);
        }


        /// <summary>
        /// Setting DialogResult is only allowed when the window was shown with ShowDialog.
        /// </summary>
        private void WindowClose(bool result)
        {
            Window window = Window.GetWindow(this);

            if (window != null)
            {
                window.DialogResult = result;
                window.Close();
            }
        }
    }
}
