/*
 * A window that maximizes itself when loaded and closes with a true dialog result when its button
 * is clicked.
 */
using System.Windows;

namespace melvebex.Dialogs
{
    /// <summary>
    /// Interaction logic for DialogBackGround.xaml
    /// </summary>
    public partial class DialogBackGround : Window
    {
        public DialogBackGround()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult needs a window opened with ShowDialog, and the Close call follows
        /// it.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.DialogResult = true;
                window.Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
        }
    }
}
