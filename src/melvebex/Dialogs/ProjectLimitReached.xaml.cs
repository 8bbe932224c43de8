/*
 * Shows a project-limit message; both buttons close the dialog with a false result and navigate to
 * the workspace selection page, the upgrade button first opening a pricing page.
 */
using Soldevik.Interfaces;
using System.Windows;

namespace melvebex.Dialogs
{
    /// <summary>
    /// Interaction logic for ProjectLimitReached.xaml
    /// </summary>
    public partial class ProjectLimitReached : Window
    {
        public ProjectLimitReached(string totalProjectLeft)
        {
            InitializeComponent();

            // Null or empty input yields "Max number of projects created".
            if (string.IsNullOrEmpty(totalProjectLeft))
            {
                totalProjectLeft = "Max number of";
            }
            TextBlockProjectCount.Text = totalProjectLeft + " projects created";
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            // Without a host window, closing is skipped but navigation still runs.
            if (window != null)
            {
                window.DialogResult = false;
                window.Close();
            }

            IAppContext context = Soldevik.CurrentContext.Get();

            context.NavigationService.NavigateTo(new WorkspaceSelectionPage.WorkspaceSelectionPage());
        }

        private void ButtonUpgradePlan_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://soldevik.ai/pricing");
            // Reuses the close handler for the same result and navigation.
            ButtonClose_Click(sender, e);
        }
    }
}
