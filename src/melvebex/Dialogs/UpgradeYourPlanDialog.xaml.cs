/*
 * A WPF dialog whose three exits (the close button, the Escape key, and the upgrade button once it
 * has started the pricing page) all run one handler, which sets DialogResult to false and closes
 * the window.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace melvebex.Dialogs
{
    /// <summary>
    /// Dialog that offers an "Upgrade Plan" button opening the pricing page.
    /// </summary>
    public partial class UpgradeYourPlanDialog : Window
    {
        /// <summary>
        /// Creates the dialog.
        /// </summary>
        public UpgradeYourPlanDialog()
        {
            InitializeComponent();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Because this element is itself a Window, GetWindow resolves to this dialog.
            Window window = GetWindow(this);
            if (window != null)
            {
                window.DialogResult = false;
                window.Close();
            }
        }

        private void ButtonUpgradePlan_Click(object sender, RoutedEventArgs e)
        {
            // The source value is sent as Base64 of its UTF-8 bytes, so "ab" becomes "YWI=".
            string sourceBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(Soldevik.ClientConfig.TYPE_PPT_PLUGIN));
            Process.Start($"https://voiceover.example/pricing?source={sourceBase64}");
            // Closing afterwards means the caller sees DialogResult false even after an upgrade
            // click.
            ButtonClose_Click(sender, e);
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // KeyEventArgs is a RoutedEventArgs, so Escape can reuse the close handler
                // directly.
                ButtonClose_Click(sender, e);
            }
        }
    }
}
