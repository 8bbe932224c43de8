/*
 * Hosts the task pane's WPF content for one presentation: a navigation frame and a toast line. The
 * constructor creates the toast timer and then registers the frame and the toast callback with the
 * current presentation's context. It then picks the first page: the loading page if the user is
 * signed in and both ids are set, workspace selection if signed in otherwise, and login if not.
 * ShowToastMessage can come from any thread. Each call resets the timer, whose tick hides the
 * toast.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Soldevik;

namespace melvebex
{
    /// <summary>
    /// The WPF root of a presentation's task pane: the page frame and the toast line.
    /// </summary>
    public partial class TaskPaneWpfControl : UserControl
    {
        private readonly DispatcherTimer ToastTimer;

        public TaskPaneWpfControl()
        {
            InitializeComponent();
            Soldevik.Globals.LOG_FUNCTION();

            // The timer exists before the toast callback is handed to the context below, so a
            // toast raised while the first page is built finds it ready.
            ToastTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(4) };
            ToastTimer.Tick += ToastTimer_Tick;

            // The navigation service and toast callback must be set before any NavigateTo, because
            // the pages reach them through CurrentContext.Get(), as in RemoveBackEntry on load.
            Soldevik.Globals globals = CurrentContext.Get();
            globals.InitializeTaskPaneControl();
            globals.InitializeNavigationService(MainFrame, nameof(TaskPaneWpfControl));
            globals.InitializeToastMessage(ShowToastMessage);

            // A user still signed in goes on as after a login: a lone id is cleared too.
            if (globals.Manager.VerifyUser())
            {
                if ((globals.Session.WorkspaceId.Length > 0) && (globals.Session.ProjectId.Length > 0))
                {
                    globals.NavigationService.NavigateTo(new LoadingPage.LoadingPage());
                }
                else
                {
                    globals.Session.WorkspaceId = string.Empty;
                    globals.Session.ProjectId = string.Empty;
                    globals.NavigationService.NavigateTo(new WorkspaceSelectionPage.WorkspaceSelectionPage());
                }
            }
            else
            {
                globals.NavigationService.NavigateTo(new Login.LoginPage());
            }
        }

        /// <summary>
        /// Callable from any thread; the message stays a few seconds.
        /// </summary>
        private void ShowToastMessage(ToastMessageLoggingStates state, string message)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // Invoke runs the block on the control's UI thread and blocks the caller until it is
            // done; called from the UI thread, it runs inline.
            Dispatcher.Invoke(() =>
            {
                TextBlockToast.Text = message;
                switch (state)
                {
                    case ToastMessageLoggingStates.ERROR:
                        TextBlockToast.Foreground = Brushes.Firebrick;
                        break;
                    case ToastMessageLoggingStates.WARN:
                        TextBlockToast.Foreground = Brushes.DarkOrange;
                        break;
                    default:
                        // Any state but ERROR and WARN lands here; FindResource throws if
                        // "DarkGray1" is found neither on the control nor in the application's
                        // merged resources.
                        TextBlockToast.Foreground = (Brush)FindResource("DarkGray1");
                        break;
                }
                BorderToast.Visibility = Visibility.Visible;
                // Stopping before starting restarts the four-second interval: a second toast three
                // seconds after the first stays a full four seconds instead of vanishing after
                // one.
                ToastTimer.Stop();
                ToastTimer.Start();
            });
        }

        private void ToastTimer_Tick(object sender, EventArgs e)
        {
            // Stopping makes the tick fire once per toast rather than every four seconds while
            // nothing is shown.
            ToastTimer.Stop();
            BorderToast.Visibility = Visibility.Collapsed;
        }
    }
}
