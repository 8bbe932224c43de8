/*
 * Adds one step when this page loads: it removes the navigation back entry through the shared
 * context.
 */
using Soldevik;
using System.Windows;
using System.Windows.Controls;

namespace melvebex.RestartPage
{
    public partial class RestartPage : UserControl
    {
        public RestartPage()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CurrentContext.Get().NavigationService.RemoveBackEntry();
        }
    }
}
