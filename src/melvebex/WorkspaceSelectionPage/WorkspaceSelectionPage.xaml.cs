/*
 * Shows the signed-in user's workspaces and moves to the loading page once one is picked. The page
 * binds to itself. On load it clears the back entry, posts an analytics event and fetches the
 * list. It fills the bound collection or hands the error to the shared handler, then hides the
 * loader either way. A click stores the chosen workspace id in the session before navigating.
 */
using Soldevik;
using Serilog;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace melvebex.WorkspaceSelectionPage
{
    /// <summary>
    /// Lists the user's workspaces; the one picked is stored in the presentation and the project
    /// is loaded (or created) in it.
    /// </summary>
    public partial class WorkspaceSelectionPage : UserControl
    {
        public ObservableCollection<WorkspaceDetails> WorkspacesList { get; set; }

        public WorkspaceSelectionPage()
        {
            InitializeComponent();
            Soldevik.Globals.LOG_FUNCTION();
            // The collection is made once and never replaced, so the bindings set up through
            // DataContext keep seeing each Clear and Add.
            WorkspacesList = new ObservableCollection<WorkspaceDetails>();
            DataContext = this;
            Loaded += WorkspaceSelectionPage_Loaded;
        }

        /// <summary>
        /// Clearing the back entry keeps Back from leaving this page, as on the login page.
        /// </summary>
        private async void WorkspaceSelectionPage_Loaded(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            CurrentContext.Get().NavigationService.RemoveBackEntry();
            // The start event is posted on every load, before the list is fetched.
            TaskPaneControl.PostMixPanelEvent(new MixPanelHelper().CreateEventForChangeWorkspaceStart(StringConstants.MPE_ENTRY_POINT_LOGIN));

            // Await resumes on the UI thread, so the bound collection below is changed on the
            // thread that owns it.
            HttpResponse response = await APIHelper.GetListOfWorkspacesAsync();
            if (HttpStatusCode.OK == response.StatusCode)
            {
                // Web defaults read camelCase JSON names into the Pascal-case properties, ignoring
                // case.
                JsonSerializerOptions options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                List<WorkspaceDetails> workspaces = JsonSerializer.Deserialize<List<WorkspaceDetails>>(response.Content, options);
                // Clearing first keeps a repeated Loaded from listing each workspace twice.
                WorkspacesList.Clear();
                foreach (WorkspaceDetails workspace in workspaces)
                {
                    // Only the id, display name and plan name are copied. A workspace named "" is
                    // shown as UNTITLED_WORKSPACE.
                    WorkspacesList.Add(new WorkspaceDetails
                    {
                        WorkspaceId = workspace.WorkspaceId,
                        DisplayName = workspace.DisplayName.Length == 0 ? StringConstants.UNTITLED_WORKSPACE : workspace.DisplayName,
                        PricingPlanDisplayName = workspace.PricingPlanDisplayName
                    });
                }
            }
            else
            {
                Log.Warning($"GetListOfWorkspacesAsync returned error : {response.StatusCode}");
                CommonCode.HandleHttpErrors(response);
            }
            // The loader is hidden whether the request succeeded or not.
            GridCircularLoader.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// With no project id stored, LoadingPage creates the project in this workspace.
        /// </summary>
        private void ButtonWorkspaceSelection_Click(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION();
            // The button sits in the list's item template, so its DataContext is the workspace of
            // the row clicked.
            WorkspaceDetails workspace = (sender as Button).DataContext as WorkspaceDetails;
            Soldevik.Globals globals = CurrentContext.Get();
            globals.Session.SetWorkspaceId(workspace.WorkspaceId);
            TaskPaneControl.PostMixPanelEvent(new MixPanelHelper().CreateEventForChangeWorkspaceSuccess(StringConstants.MPE_ENTRY_POINT_LOGIN));
            globals.NavigationService.NavigateTo(new LoadingPage.LoadingPage());
        }
    }
}
