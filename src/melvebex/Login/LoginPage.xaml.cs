/*
 * Runs the login screen, which shows a three-image carousel and the buttons that start a login or
 * account creation. A DispatcherTimer moves the carousel every two seconds, and clicking an
 * indicator ellipse jumps to an image; both share Counter. Either button starts a background
 * thread that calls Manager.CreateUser and, on success, posts navigation back to the UI thread.
 * Before a new thread starts, and again on unload and on Dispose, authentication is cancelled and
 * the previous thread is joined.
 */
using Soldevik;
using Serilog;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using melvebex.LoadingPage;
using melvebex.WorkspaceSelectionPage;

namespace melvebex.Login
{
    public partial class LoginPage : UserControl, IDisposable
    {
        /// <summary>
        /// Worker running HandleLogin. It is null when no thread is tracked, and a finished thread
        /// stays here until the next cleanup.
        /// </summary>
        private Thread LoginThread { get; set; }

        /// <summary>
        /// A new timer is created on every Loaded and stopped and unhooked on Unloaded.
        /// </summary>
        private DispatcherTimer Timer;

        /// <summary>
        /// Carousel position shared by the timer and the ellipse clicks. Only Counter % 3 selects
        /// an image.
        /// </summary>
        private int Counter;

        public LoginPage()
        {
            InitializeComponent();
            Soldevik.Globals.LOG_FUNCTION();
            Loaded += LoginPage_Loaded;
            Unloaded += LoginPage_Unloaded;
        }

        private void LoginPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every load, before the carousel timer is created.
            CurrentContext.Get().NavigationService.RemoveBackEntry();

            Timer = new DispatcherTimer();
            // One image per tick, so all three images go by every six seconds.
            Timer.Interval = TimeSpan.FromSeconds(2);
            Timer.Tick += Timer_Tick;
            Timer.Start();
        }

        /// <summary>
        /// Stops the carousel, cancels authentication in progress and blocks until any running
        /// login thread ends before the page goes away.
        /// </summary>
        private void LoginPage_Unloaded(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            Timer.Stop();
            Timer.Tick -= Timer_Tick;
            if (LoginThread != null)
            {
                // Cancellation is requested first, so the Join below waits on an authentication
                // that has been asked to stop rather than on one still running.
                CurrentContext.Get().Manager.CancelAuthentication();
                LoginThread.Join();
                LoginThread = null;
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // The counter is incremented before the switch. From a starting value of 0, the first
            // tick gives 1 % 3 = 1 and shows LoginCarosal2.
            Counter = Counter + 1;
            // All three dots are reset first, so only the dot chosen by the switch ends up active.
            ellipse1.Fill = (SolidColorBrush)FindResource("CarosalInactiveIndexColor");
            ellipse2.Fill = (SolidColorBrush)FindResource("CarosalInactiveIndexColor");
            ellipse3.Fill = (SolidColorBrush)FindResource("CarosalInactiveIndexColor");

            switch (Counter % 3)
            {
                case 0:
                    imageView.Source = (BitmapImage)FindResource("LoginCarosal1");
                    ellipse1.Fill = (SolidColorBrush)FindResource("CarosalActiveIndexColor");
                    break;

                case 1:
                    imageView.Source = (BitmapImage)FindResource("LoginCarosal2");
                    ellipse2.Fill = (SolidColorBrush)FindResource("CarosalActiveIndexColor");
                    break;

                case 2:
                    imageView.Source = (BitmapImage)FindResource("LoginCarosal3");
                    ellipse3.Fill = (SolidColorBrush)FindResource("CarosalActiveIndexColor");
                    break;

                default:
                    break;
            }
        }

        private void ButtonLogin_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // Cancels and joins any earlier login thread, so this page never runs two CreateUser
            // calls at once.
            CleanUpResources();
            // The context is read here on the UI thread and handed to the worker.
            var globals = CurrentContext.Get();
            LoginThread = new Thread(new ThreadStart(() =>
            {
                // LOGIN selects the login variant; the create-account button takes the same path
                // with CREATE_ACCOUNT.
                HandleLogin(StringConstants.LOGIN, globals);
            }));
            LoginThread.Start();
        }
        private void ButtonCreateAccount_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            CleanUpResources();
            var globals = CurrentContext.Get();
            LoginThread = new Thread(new ThreadStart(() =>
            {
                HandleLogin(StringConstants.CREATE_ACCOUNT, globals);
            }));
            LoginThread.Start();
        }

        /// <summary>
        /// Runs on LoginThread; navigation is posted to the UI thread through
        /// Dispatcher.InvokeAsync, so the thread never waits on a UI thread that is joining it.
        /// </summary>
        private void HandleLogin(string type, Soldevik.Globals globals)
        {
            Soldevik.Globals.LOG_FUNCTION();
            if (globals.Manager.CreateUser(type))
            {
                // Runs on the worker thread before any navigation is posted.
                WindowsUtility.SetPPTWindowTopMost();
                this.Dispatcher.InvokeAsync(() =>
                {
                    // Both ids must be non-empty to go straight to the loading page. A session
                    // with a workspace id but no project id has both cleared and goes to workspace
                    // selection.
                    if ((globals.Session.WorkspaceId.Length > 0) && (globals.Session.ProjectId.Length > 0))
                    {
                        globals.NavigationService.NavigateTo(new LoadingPage.LoadingPage());
                    }
                    else
                    {
                        //Delete if workspace id and project id were stored in some previous session
                        globals.Session.WorkspaceId = string.Empty;
                        globals.Session.ProjectId = string.Empty;
                        globals.NavigationService.NavigateTo(new WorkspaceSelectionPage.WorkspaceSelectionPage());
                    }
                });
            }
            else
            {
                // On failure nothing is posted, so the page stays and the user can try again.
                Log.Warning("Create user failed");
            }
        }

        private void CleanUpResources()
        {
            Soldevik.Globals.LOG_FUNCTION();
            // Cancellation is requested even when no thread is tracked.
            CurrentContext.Get().Manager.CancelAuthentication();
            if (LoginThread != null)
            {

                // Blocks the calling UI thread until HandleLogin returns.
                LoginThread.Join();
                LoginThread = null;
            }
        }

        private void Ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ellipse1.Fill = (SolidColorBrush)FindResource("CarosalInactiveIndexColor");
            ellipse2.Fill = (SolidColorBrush)FindResource("CarosalInactiveIndexColor");
            ellipse3.Fill = (SolidColorBrush)FindResource("CarosalInactiveIndexColor");

            // Senders are compared by reference. A sender matching none of the three leaves every
            // dot inactive and the image unchanged.
            if (sender == ellipse1)
            {
                // Resetting Counter keeps the timer in step with the click. After clicking
                // ellipse3 (Counter 2), the next tick gives 3 % 3 = 0 and shows the first image.
                Counter = 0;
                imageView.Source = (BitmapImage)FindResource("LoginCarosal1");
                ellipse1.Fill = (SolidColorBrush)FindResource("CarosalActiveIndexColor");
                return;
            }
            else if (sender == ellipse2)
            {
                Counter = 1;
                imageView.Source = (BitmapImage)FindResource("LoginCarosal2");
                ellipse2.Fill = (SolidColorBrush)FindResource("CarosalActiveIndexColor");
                return;
            }
            else if (sender == ellipse3)
            {
                Counter = 2;
                imageView.Source = (BitmapImage)FindResource("LoginCarosal3");
                ellipse3.Fill = (SolidColorBrush)FindResource("CarosalActiveIndexColor");
            }

        }

        #region IDisposable Support
        /// <summary>
        /// Lets CleanUpResources run at most once through Dispose.
        /// </summary>
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Only an explicit Dispose cancels and joins; the finalizer path just marks the
                // object disposed.
                if (disposing)
                {
                    CleanUpResources();
                }
                disposedValue = true;
            }
        }

        ~LoginPage()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Support
    }
}
