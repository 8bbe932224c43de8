/*
 * Runs the settings page. When the page loads it fetches the workspace list and then the PPT
 * state. It fills a bound collection, preselects the session's workspace and shows how many
 * projects remain. If either request fails, the workspace button is disabled. A workspace switch
 * goes through a warning dialog and a popup, updates the session and moves to the loading page.
 * Logout and project reset each ask for confirmation first. The page can also copy the log file
 * elsewhere and save an SRT export as a zip download.
 */
using Soldevik;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using melvebex.Dialogs;
using melvebex.LoadingPage;

namespace melvebex.SettingsPage
{
    public partial class SettingsPage : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        //XAML backing variables
        #region variables

        private string _version;
        /// <summary>
        /// Bound from XAML. Through CallerMemberName, the setter raises PropertyChanged with the
        /// name "Version".
        /// </summary>
        public string Version
        {
            get => _version;
            set
            {
                _version = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Id of the workspace in effect, set by GetWorkspaceDetails or by the last switch; it is
        /// null when the session's workspace is not in the list. A pick is compared against it to
        /// decide whether any switch work is needed.
        /// </summary>
        private string SelectedWorkspaceID { get; set; }

        private WorkspaceDetails selectedWorkspace;

        /// <summary>
        /// Filled on load; being observable, the bound list updates as each item is added.
        /// </summary>
        public ObservableCollection<WorkspaceDetails> WorkspacesList { get; set;}

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public WorkspaceDetails SelectedWorkspace
        {
            get => selectedWorkspace;
            set
            {
                selectedWorkspace = value;
                OnPropertyChanged();
            }
        }

        #endregion variables

        //Property binding
        #region PropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.  
        // The CallerMemberName attribute that is applied to the optional propertyName parameter
        // causes the property name of the caller to be substituted as an argument.
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion PropertyChanged

        public SettingsPage()
        {
            InitializeComponent();
            Soldevik.Globals.LOG_FUNCTION();
            // The collection exists before DataContext is set and before Loaded can fire, so
            // bindings never see it as null.
            WorkspacesList = new ObservableCollection<WorkspaceDetails>();
            Loaded += SettingsPage_Loaded;
            // Lets the XAML bind directly to Version, WorkspacesList and SelectedWorkspace on this
            // instance.
            DataContext = this;
        }

        private async void SettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // The PPT state is requested only after the workspace list succeeds. If the list
            // fails, for example with 401, the state is never fetched, and that error is handled
            // and the switch button disabled.
            HttpResponse response = await LoadWorkspace();
            if (response.StatusCode == HttpStatusCode.OK)
            {
                response = await LoadPPTState();
            }
            if (response.StatusCode != HttpStatusCode.OK)
            {
                CommonCode.HandleHttpErrors(response);
                // Runs after a failure of either request, so no workspace switch can be started
                // from this load.
                ButtonWorkspace.IsEnabled = false;
            }
            // Hidden on every path; a successful LoadPPTState has already hidden it.
            GridCircularLoader.Visibility = Visibility.Hidden;
        }

        private async Task<HttpResponse> LoadWorkspace()
        {
            Soldevik.Globals.LOG_FUNCTION();
            HttpResponse response = await APIHelper.GetListOfWorkspacesAsync();
            if (HttpStatusCode.OK == response.StatusCode)
            {
                /* Deserialize the JSON data into a object and
                 * parse data to create workspace lists
                 */
                JsonSerializerOptions options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                // Web defaults match JSON property names case-insensitively and use camelCase.
                List<WorkspaceDetails> workspaces = JsonSerializer.Deserialize<List<WorkspaceDetails>>(response.Content, options);
                CreateWorkspaceList(ref workspaces);
            }
            else
            {
                Log.Warning($"GetListOfWorkspacesAsync returned error : {response.StatusCode}");
            }
            return response;
        }

        private void CreateWorkspaceList(ref List<WorkspaceDetails> workspaces)
        {
            Soldevik.Globals.LOG_FUNCTION();
            foreach (WorkspaceDetails workspace in workspaces)
            {
                string displayName = workspace.DisplayName;
                // An empty display name is shown as UNTITLED_WORKSPACE.
                if (0 == displayName.Length)
                {
                    displayName = StringConstants.UNTITLED_WORKSPACE;
                }
                // Each entry is rebuilt with only its id, display name and pricing plan name.
                WorkspacesList.Add(new WorkspaceDetails
                {
                    WorkspaceId = workspace.WorkspaceId,
                    DisplayName = displayName,
                    PricingPlanDisplayName = workspace.PricingPlanDisplayName
                });
            }
            //populate workspace details for the selected workspace so that it becomes default worskspace
            GetWorkspaceDetails();
        }

        /// <summary>
        /// Selects the session's workspace in WorkspacesList, or none when it is not there. The id
        /// is cached in SelectedWorkspaceID so a later pick can be compared against it.
        /// </summary>
        private void GetWorkspaceDetails()
        {
            Soldevik.Globals.LOG_FUNCTION();
            Soldevik.Globals globals = CurrentContext.Get();
            string currentWorkspaceId = globals.Session.WorkspaceId;
            // Matches by exact id and takes the first match if ids repeat.
            WorkspaceDetails current = WorkspacesList.FirstOrDefault(x => x.WorkspaceId == currentWorkspaceId);
            SelectedWorkspace = current;
            SelectedWorkspaceID = SelectedWorkspace?.WorkspaceId;
        }
        private async Task<HttpResponse> LoadPPTState()
        {
            Soldevik.Globals.LOG_FUNCTION();
            HttpResponse response = await APIHelper.GetPPTState();
            if (HttpStatusCode.OK == response.StatusCode)
            {
                // Deserialize the JSON data into a pptState object
                JsonSerializerOptions options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                PptWorkspace pptWorkspace = JsonSerializer.Deserialize<PptWorkspace>(response.Content, options);
                //Set the max remaining project count
                if (pptWorkspace.Data.NewPricingEnabled)
                {
                    // Remaining equals the limit minus the projects in use. For example, a limit
                    // of 10 with 3 in use shows "7/10 projects available".
                    int projects = pptWorkspace.Data.Limits.MaxTotalProjects - pptWorkspace.Data.TotalProjects;
                    TextBlockProjectCount.Text = $"{projects}/{pptWorkspace.Data.Limits.MaxTotalProjects} projects available";
                }
                else
                {
                    // Hidden, unlike Collapsed, keeps the text block's layout space.
                    TextBlockProjectCount.Visibility = Visibility.Hidden;
                }
                // Feature flags are set from the state and the response's DateTime.
                CommonCode.SetFeatureFlags(CurrentContext.Get(), pptWorkspace, response.DateTime);
                GridCircularLoader.Visibility = Visibility.Hidden;
            }
            else
            {
                Log.Warning($"GetPPTState returned error : {response.StatusCode}");
            }
            return response;
        }

        private void ButtonWorkspace_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            ShowWorkspaceSelectionWarningDialog();
        }

        private void ButtonWorkspaceSelection_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            Button clickedButton = sender as Button;
            // The pick comes from the clicked button's DataContext, that is, its list item.
            // SelectedWorkspace is updated even when the same workspace is picked again.
            SelectedWorkspace = clickedButton.DataContext as WorkspaceDetails;
            PopupWorkspace.IsOpen = false;
            // Picking the current workspace only closes the popup. Any other pick runs the reset
            // sequence below.
            if (SelectedWorkspaceID != SelectedWorkspace.WorkspaceId)
            {
                SelectedWorkspaceID = SelectedWorkspace.WorkspaceId;
                Soldevik.Globals context = CurrentContext.Get();
                // The session gets the new workspace id and loses its project id before the
                // loading page is created last, so that page starts from the new workspace with no
                // project.
                context.Session.UpdateWorkspaceId(SelectedWorkspaceID);
                context.Session.DeleteProjectId();
                context.ProjectResetRequired = true;
                CommonCode.UnlinkSlideData();
                context.TaskPaneControl.Reset();
                context.NavigationService.NavigateTo(new LoadingPage.LoadingPage());
            }
        }
        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            CurrentContext.Get().NavigationService.GoBack();
        }

        private void ButtonLogout_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            ShowLogoutDialog();
        }

        private void ShowLogoutDialog()
        {
            Soldevik.Globals.LOG_FUNCTION();
            // Confirming runs CommonCode.HandleLogOut; cancelling only logs.
            AlertDialogs.ShowMessageDialog(StringConstants.TITLE_LOGOUT, StringConstants.MSG_LOGOUT,
                CommonCode.HandleLogOut,
                () =>
                {
                    Log.Information("User cancelled logout");
                }, "Yes", "No"
            );
        }

        private void ShowWorkspaceSelectionWarningDialog()
        {
            Soldevik.Globals.LOG_FUNCTION();
            // Confirming only opens the popup. The switch itself happens when a workspace is
            // picked in ButtonWorkspaceSelection_Click.
            AlertDialogs.ShowMessageDialog(StringConstants.TITLE_WARNING, StringConstants.MSG_WORKSPACE_SWITCH,
                () =>
                {
                    Log.Information("User confirmed workspace switch");
                    PopupWorkspace.IsOpen = true;
                },
                () =>
                {
                    Log.Information("User cancelled workspace switch");
                }, "OK", "No");
        }

        private void ButtonResetProject_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            ShowResetProjectWarningDialog();
        }

        private void ShowResetProjectWarningDialog()
        {
            Soldevik.Globals.LOG_FUNCTION();
            AlertDialogs.ShowMessageDialog(StringConstants.TITLE_WARNING, StringConstants.MSG_EXISTING_BLOCKS_WILL_BE_DELETED,
                HandleResetProject,
                () =>
                {
                    Log.Information("User cancelled reset project");
                }, "Yes", "No");
        }

        void HandleResetProject()
        {
            MixPanelHelper helper = new MixPanelHelper();
            MixPanelRequest mixPanel = helper.CreateEventForResetProject();
            // The reset event is built and serialized on the UI thread. The post then runs on the
            // thread pool, and the reset goes ahead without waiting for it.
            JsonSerializerOptions options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            string serializedData = JsonSerializer.Serialize(mixPanel, options);
            Task.Run(() =>
            {
                APIHelper.PostMixPanelEventsAsync(serializedData);
            });

            CommonCode.HandleResetProject();
        }

        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help page through the system's default handler for the address.
            Process.Start("http://voiceover.example/integrations/voice-over-powerpoint");
        }

        private void ButtonActivityLog_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = "SoldevikPPTLogs",
                DefaultExt = ".log",
                Filter = "Log files (.log)|*.log"
            };

            // ShowDialog returns bool?; only true counts as a chosen path, while false or null
            // counts as cancelled.
            bool? result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                string sourceFilePath = Soldevik.Globals.LogPath;

                string destinationFilePath = saveFileDialog.FileName;

                try
                {
                    // The true argument overwrites any file at the chosen path. Copy errors are
                    // logged, not shown to the user.
                    File.Copy(sourceFilePath, destinationFilePath, true);
                    Log.Information("File saved successfully.");
                }
                catch (Exception ex)
                {
                    Log.Error("An error occurred in file save dialog: " + ex.Message);
                }
            }
            else
            {
                Log.Information("File save dialog cancelled");
            }
        }

        private void ButtonExportSRTFile_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();

            ExportSRTDialog exportSRTDialog = new ExportSRTDialog();
            WindowInteropHelper helper = new WindowInteropHelper(exportSRTDialog);
            // The host application's active window becomes the dialog's owner, so the dialog stays
            // modal over it.
            int pptWindowHWND = Globals.ThisAddIn.Application.ActiveWindow.HWND;
            helper.Owner = new IntPtr(pptWindowHWND);

            // A backdrop window is shown while the modal dialog is open and closed once ShowDialog
            // returns, whatever the result.
            DialogBackGround dialogBackGround = new DialogBackGround();
            dialogBackGround.Show();
            var result = exportSRTDialog.ShowDialog();
            dialogBackGround.Close();

            // Only a true result goes on to download from DownloadUrl. Cancelling the dialog is
            // logged through the else branch.
            if (result == true)
            {
                ShowSaveZipDialog(exportSRTDialog.DownloadUrl);
            }
            else
            {
                Log.Information("Export SRT failed");
            }
        }

        private async void ShowSaveZipDialog(string url)
        {
            // The default name is the active presentation's name without its extension, so
            // "Deck.pptx" becomes "Deck".
            string filename = Path.GetFileNameWithoutExtension(Globals.ThisAddIn.Application.ActivePresentation.Name);

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = filename,
                DefaultExt = ".zip",
                Filter = "Zip files (.zip)|*.zip"
            };
            bool? result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                // The download starts only after a path is chosen, and it is awaited so the UI
                // thread stays free.
                HttpResponse response = await APIHelper.GetZipFileAsync(url);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    byte[] content = response.RawBytes;
                    string destinationFilePath = saveFileDialog.FileName;

                    try
                    {
                        // Creates the file or overwrites it.
                        File.WriteAllBytes(destinationFilePath, content);
                        Log.Information("SRT saved successfully.");
                    }
                    catch (Exception ex)
                    {
                        Log.Error("An error occurred in SRT save dialog: " + ex.Message);
                    }
                }
                else
                {
                    // A failed download writes nothing and is only logged.
                    Log.Information("SRT save dialog cancelled");
                }
            }
        }
    }
}
