/*
 * A dialog that offers to open an enterprise contact page. It closes with DialogResult false on
 * every path, whether the user clicks Close, clicks Contact Us or presses Escape.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace melvebex.Dialogs
{
    public partial class ContactUsEnterpriseCustomers : Window
    {
        public ContactUsEnterpriseCustomers()
        {
            InitializeComponent();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(false);
        }

        private void ButtonContactUs_Click(object sender, RoutedEventArgs e)
        {
            // Passing a web address to Process.Start asks the operating system to open it in the
            // default handler, and the dialog then closes without waiting for the page.
            System.Diagnostics.Process.Start("https://vendor.example/enterprise");
            CloseWindow(false);
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseWindow(false);
            }
        }

        private void CloseWindow(bool dialogResult)
        {
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.DialogResult = dialogResult;
                window.Close();
            }
        }
    }
}
