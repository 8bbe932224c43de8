/*
 * Runs the start-up sequence of the task pane: a version check, then loading of user, project,
 * pronunciation and voice data into the shared CurrentContext, then navigation to the next page.
 * The Loaded handler moves the work onto a thread-pool task, so every change to controls and
 * dialogs goes through Dispatcher.Invoke or InvokeAsync. The version check picks a forced update,
 * an optional update or ProceedNavigation. ProceedNavigation then awaits LoadUserDetails and maps
 * the response it returns to a page or an error dialog. Voice samples and avatar images are cached
 * on disk and in dictionaries on the context for later pages.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Soldevik;
using Serilog;
using melvebex.Dialogs;
using System.Windows.Interop;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace melvebex.LoadingPage
{
    public partial class LoadingPage : UserControl
    {
        public LoadingPage()
        {
            InitializeComponent();

            Soldevik.Globals.LOG_FUNCTION(nameof(LoadingPage));
            // Each Loaded event starts its own update check, and WPF can raise Loaded again when
            // the control is put back into the visual tree.
            Loaded += LoadingPage_Loaded;
        }

        private void LoadingPage_Loaded(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION(nameof(LoadingPage_Loaded));
            // The check runs on the thread pool so network waits do not block the UI, which is why
            // its steps marshal UI updates through the Dispatcher.
            Task.Run(() => { CheckForPluginUpdates(); });
        }

        private async void CheckForPluginUpdates()
        {
            Soldevik.Globals.LOG_FUNCTION(nameof(CheckForPluginUpdates));
            Dispatcher.Invoke(() => { TextBlockLoading.Text = "Checking for updates..."; });

            // Any status other than OK skips the comparison and goes to the shared HTTP error
            // handler, so no navigation happens from here.
            HttpResponse response = await APIHelper.GetPluginVersion();
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // Web defaults read the body with camelCase, case-insensitive property names.
                var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                var appDetails = await Task.Run(() => JsonSerializer.Deserialize<AppVersionDetails>(response.Content, options));

                var latestVersion = new Soldevik.Version(appDetails.LatestVersion);
                var minRequiredVersion = new Soldevik.Version(appDetails.MinVersionRequired);
                var currentVersion = new Soldevik.Version(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

                // The minimum is tested first, so a version below both the minimum and the latest
                // gets the forced update and never the optional prompt; only a version at or above
                // the latest goes straight on.
                if (currentVersion.CompareTo(minRequiredVersion) < 0)
                {
                    ShowForceUpdate();
                }
                else if (currentVersion.CompareTo(latestVersion) < 0)
                {
                    ShowUpdateAvailable();
                }
                else
                {
                    ProceedNavigation();
                }
            }
            else
            {
                CommonCode.HandleHttpErrors(response);
            }
        }

        private async void ProceedNavigation()
        {
            Soldevik.Globals.LOG_FUNCTION(nameof(ProceedNavigation));

            var crrContext = CurrentContext.Get();
            // The back entry is dropped on the UI thread before any loading starts, so it happens
            // even when loading later fails.
            Dispatcher.Invoke(() => { crrContext.NavigationService.RemoveBackEntry(); });

            // The response is whichever request LoadUserDetails ran last, so a failure in the user
            // state, project or voice request all reach the status checks below.
            var response = await LoadUserDetails();
            if (HttpStatusCode.OK == response.StatusCode)
            {
                if (response.ResponseCode == ResponseCode.SUCCESS)
                {
                    crrContext.InitializeVoiceCache();
                    // A false return ends the sequence after the dialog, with no navigation.
                    if(!crrContext.VoiceCache.InitializeDatabase(crrContext.Session.Token.RefreshToken, crrContext.Session.ProjectId))
                    {
                        Log.Error("Duplicate instance of project detected");
                        Dispatcher.Invoke(() => {
                            AlertDialogs.ShowMessageDialog("Duplicate instance of project detected","Only one instance of this project can be opened, close existing opened project and restart the app again");
                        });

                        return;
                    }

                    response = await APIHelper.GetPPTState();
                    if (HttpStatusCode.OK == response.StatusCode)
                    {
                        var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                        var pptState = JsonSerializer.Deserialize<PptWorkspace>(response.Content, options);
                        // Feature flags are set from the workspace state and the response's
                        // DateTime before any navigation.
                        CommonCode.SetFeatureFlags(crrContext, pptState, response.DateTime);

                        crrContext.MPEUserDetails.UID = crrContext.UserState.UserId;
                        crrContext.MPEUserDetails.Plan = pptState.Data.PricingPlan;
                        // Only the first word of the display name is kept, for example "Pro
                        // Annual" gives "Pro"; an empty name gives an empty string.
                        crrContext.MPEUserDetails.PlanType = pptState.Data.PricingPlanDisplayName.Split(' ').FirstOrDefault();
                        crrContext.MPEUserDetails.WorkspaceID = crrContext.Session.WorkspaceId;
                        crrContext.MPEUserDetails.VoiceGen = pptState.Data.Gen2ModelEnabled ? "Gen2" : "Gen1";

                        // Navigation runs on the UI thread: a new project goes to the
                        // speaker-notes page, while an existing one resets the task pane and
                        // returns to it.
                        await Dispatcher.InvokeAsync(() => {
                            if(crrContext.NewProject)
                            {
                                NavigateToFetchSpeakerNotesPage();
                            }
                            else
                            {
                                crrContext.TaskPaneControl.Reset();
                                crrContext.NavigationService.NavigateTo(crrContext.TaskPaneControl);
                            }
                        });
                    }
                    else
                    {
                        CommonCode.HandleHttpErrors(response);
                    }
                }
                else if (ResponseCode.PROJECT_NOT_FOUND == response.ResponseCode)
                {
                    Log.Error($"Project Not Found = {response.ResponseCode}");
                    // The OK button runs the project reset handler; the second button gets no
                    // handler and an empty label.
                    await Dispatcher.InvokeAsync(() => { AlertDialogs.ShowMessageDialog("Project Not Found", "Oh uh!, There seems to be an issue with your project, Click OK to Reset project", CommonCode.HandleResetProject, null, "OK", string.Empty); });
                }
            }
            else if (HttpStatusCode.Unauthorized == response.StatusCode || HttpStatusCode.BadRequest == response.StatusCode)
            {
                var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                // For 401 and 400 the body is read as an access-denied message, and the branch
                // taken depends on substrings of that message.
                var accessDeniedException = JsonSerializer.Deserialize<AccessDeniedException>(response.Content, options);
                await Dispatcher.InvokeAsync(async () => { 
                    if(accessDeniedException.Message.Contains("Too many projects created"))
                    {
                        // The limit dialog is given text such as "3 of 5" from LoadPPTState, or an
                        // empty string if that request fails.
                        var prjLimitReached = new ProjectLimitReached(await LoadPPTState());
                        var helper = new WindowInteropHelper(prjLimitReached);
                        // The dialog is owned by the active PowerPoint window's handle, so it
                        // opens over that window.
                        helper.Owner = (IntPtr)Globals.ThisAddIn.Application.ActiveWindow.HWND;
                        var dialogBackGround = new DialogBackGround();
                        // The background window is shown before the modal dialog and closed only
                        // after ShowDialog returns.
                        dialogBackGround.Show();
                        prjLimitReached.ShowDialog();
                        dialogBackGround.Close();
                    }
                    else if (accessDeniedException.Message.Contains("Unauthorized"))
                    {
                        // The first button runs the project reset and the second, labelled Retry,
                        // runs the log-out handler.
                        AlertDialogs.ShowMessageDialog(StringConstants.TITLE_WARNING, StringConstants.MSG_UNAUTHORIZED, CommonCode.HandleResetProject, CommonCode.HandleLogOut, "OK", "Retry");
                    }
                    else
                    {
                        AlertDialogs.ShowMessageDialog(StringConstants.TITLE_WARNING, accessDeniedException.Message, CommonCode.HandleLogOut);
                    }
                });
            }
            else
            {
                // Every other status, such as a 500 from any request in LoadUserDetails, is
                // reported as an expired session with log-out as the only action.
                Log.Error($"Session Expired = {response.StatusCode}");
                await Dispatcher.InvokeAsync(() => { AlertDialogs.ShowMessageDialog(StringConstants.TITLE_SESSION_EXPIRED, StringConstants.MSG_SESSION_EXPIRED, CommonCode.HandleLogOut, null, "OK", string.Empty); });
            }
        }

        private async Task<HttpResponse> LoadUserDetails()
        {
            Soldevik.Globals.LOG_FUNCTION(nameof(LoadUserDetails));

            var crrContext = CurrentContext.Get();
            // The flag is set before any request, so it stays set whatever the outcome of the
            // loading below.
            crrContext.ProjectResetRequired = true;

            Dispatcher.Invoke(() => { TextBlockLoading.Text = "Loading user state..."; });
            var response = await APIHelper.GetUserState();
            if (HttpStatusCode.OK == response.StatusCode)
            {
                var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                crrContext.UserState = await Task.Run(() => JsonSerializer.Deserialize<SimpleUserResponse>(response.Content, options));

                crrContext.MPEUserDetails.UID = crrContext.UserState.UserId;
                // The list is replaced on each load, so pronunciations from an earlier load are
                // not kept.
                crrContext.PronunciationList = new List<Pronunciation>();
                // The user's own pronunciations. Syncing sends the whole list, so it starts from
                // the stored one.
                var libraryResponse = await APIHelper.PronunciationLibraryAsync();
                if (HttpStatusCode.OK == libraryResponse.StatusCode)
                {
                    var library = await Task.Run(() => JsonSerializer.Deserialize<PronunciationLibraryResponse>(libraryResponse.Content, options));
                    // Lists from all languages are flattened into one; a null dictionary adds
                    // nothing.
                    crrContext.PronunciationList.AddRange(library.PrivateSuggestionsByLanguage?.Values.SelectMany(list => list) ?? Enumerable.Empty<Pronunciation>());
                }
                else
                {
                    Log.Error($"PronunciationLibraryAsync expected OK, but returned {libraryResponse.StatusCode}");
                }
                crrContext.NewProject = true;
                // With no stored project id, this placeholder is sent as the id and NewProject
                // stays true.
                var sessionProjectId = "New project";

                if (!String.IsNullOrEmpty(crrContext.Session.ProjectId))
                {
                    sessionProjectId = crrContext.Session.ProjectId;
                    crrContext.NewProject = false;
                }

                Dispatcher.Invoke(() => { TextBlockLoading.Text = "Loading project details..."; });

                response = await GetProjectIdAsync(sessionProjectId);
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    if (response.ResponseCode == ResponseCode.SUCCESS)
                    {
                        crrContext.Project = await Task.Run(() => JsonSerializer.Deserialize<ProjectV2>(response.Content, options));

                        if(crrContext.NewProject)
                        {
                            // For a new project the id returned by the server is written back into
                            // the session, on the UI thread.
                            Dispatcher.Invoke(() => { crrContext.Session.SetProjectId(crrContext.Project.ProjectId); });
                        }

                        // Null lists from the server are replaced with empty ones so later code
                        // can add to them without null checks.
                        if (crrContext.Project.Pronunciations == null)
                        {
                            crrContext.Project.Pronunciations = new List<Pronunciation>();
                        }
                        if (crrContext.Project.Blocks == null)
                        {
                            crrContext.Project.Blocks = new List<BlockV2>();
                        }

                        Dispatcher.Invoke(() => { TextBlockLoading.Text = "Loading voices..."; });

                        response = await APIHelper.GetUserVoicesAsync();
                        if (HttpStatusCode.OK == response.StatusCode)
                        {
                            crrContext.UserVoices = await Task.Run(() => JsonSerializer.Deserialize<SimpleUserVoiceResponse>(response.Content, options));
                            // Samples are downloaded before the language list is built, and a
                            // failed voices request skips both.
                            await DownloadAllVoiceAudios();
                            CreateLanguageList();
                        }
                        else
                        {
                            Log.Error($"GetUserVoicesAsync expected OK, but returned {response.StatusCode}");
                        }
                    }
                    else
                    {
                        Log.Error($"GetProjectDetailsAsync expected SUCCESS, but returned {response.ResponseCode}");
                    }
                }
                else
                {
                    Log.Error($"GetProjectDetailsAsync expected OK, but returned {response.StatusCode}");
                }
            }
            else
            {
                Log.Error($"GetUserState expected OK, but returned {response.StatusCode}");
            }

            // Each failing step stops further requests and returns its own response, so the caller
            // sees the first non-OK status or non-SUCCESS code.
            return response;
        }

        private void NavigateToFetchSpeakerNotesPage()
        {
            var crrContext = CurrentContext.Get();
            crrContext.NavigationService.NavigateTo(new FetchSpeakerNotesPage.FetchSpeakerNotesPage());
        }

        /// <summary>
        /// The active presentation's file name is sent along with the project id or the new-project
        /// placeholder.
        /// </summary>
        private async Task<HttpResponse> GetProjectIdAsync(String projectId)
        {
            Soldevik.Globals.LOG_FUNCTION(nameof(GetProjectIdAsync));

            var fileName = Globals.ThisAddIn.Application.ActivePresentation.Name;
            return await APIHelper.GetProjectDetailsAsync(projectId, fileName);
        }

        /// <summary>
        /// Rebuilds the language and voice lookups on the context from UserVoices, replacing any
        /// earlier ones.
        /// </summary>
        private void CreateLanguageList()
        {
            Soldevik.Globals.LOG_FUNCTION(nameof(CreateLanguageList));
            var crrContext = CurrentContext.Get();

            crrContext.LanguageAccent = new List<string>();
            crrContext.LanguageVoicesMap = new Dictionary<string, List<Voice>>();
            crrContext.VoiceNameVoiceDataMap = new Dictionary<string, Voice>();
            crrContext.AvatarBitmapImageMap = new Dictionary<string, System.Windows.Media.Imaging.BitmapImage>();
            
            foreach (var voiceGroup in crrContext.UserVoices.VoiceGroups)
            {
                var languageAccent = CommonCode.ConcatenateLanguageAndAccent(voiceGroup.Language, voiceGroup.Accent);
                // One entry per voice group, so two groups that concatenate to the same text add
                // it twice, while their voices merge under one key below.
                crrContext.LanguageAccent.Add(languageAccent);

                foreach (var voice in voiceGroup.Voices)
                {
                    // Each avatar name gets one image; later voices with the same avatar reuse it.
                    if (voice.Avatar != null && !crrContext.AvatarBitmapImageMap.ContainsKey(voice.Avatar))
                    {
                        // BitmapImage is a WPF DispatcherObject, so it is created on the UI thread
                        // that uses it.
                        Dispatcher.Invoke(() =>
                        {
                            var avatarImage = new System.Windows.Media.Imaging.BitmapImage(new Uri($"https://voice-studio.example/public-assets/home/avatars/{voice.Avatar}.jpg"));
                            crrContext.AvatarBitmapImageMap.Add(voice.Avatar, avatarImage);
                        });
                    }
                    if (crrContext.LanguageVoicesMap.ContainsKey(languageAccent))
                    {
                        crrContext.LanguageVoicesMap[languageAccent].Add(voice);
                    }
                    else
                    {
                        crrContext.LanguageVoicesMap[languageAccent] = new List<Voice> { voice };
                    }

                    // A voice name that appears more than once keeps the last voice seen.
                    crrContext.VoiceNameVoiceDataMap[voice.VoiceName] = voice;
                }
            }
        }

        private void ShowForceUpdate()
        {
            Soldevik.Globals.LOG_FUNCTION(nameof(ShowForceUpdate));
            Log.Warning("Update Required");
            // The dialog is given only the update handler, so this path offers no way to continue.
            Dispatcher.Invoke(()=> { AlertDialogs.ShowMessageDialog(StringConstants.TITLE_UPDATE_REQUIRED, StringConstants.MSG_UPDATE_REQUIRED, () => { HandleForceUpdate(); }); });
        }

        private void HandleForceUpdate()
        {
            Soldevik.Globals.LOG_FUNCTION(nameof(HandleForceUpdate));
            Process.Start("http://voice-studio.example/integrations/voice-over-powerpoint");
            // After the update page is opened, the pane moves to the restart page and loading does
            // not go on.
            CurrentContext.Get().NavigationService.NavigateTo(new RestartPage.RestartPage());
        }

        private void ShowUpdateAvailable()
        {
            Soldevik.Globals.LOG_FUNCTION(nameof(ShowUpdateAvailable));
            Log.Information("Update Available");
            // "Update" opens the update page, while "Continue anyway" runs ProceedNavigation as if
            // the version were current.
            Dispatcher.Invoke(() => { AlertDialogs.ShowMessageDialog(StringConstants.TITLE_UPDATE_AVAILABLE, StringConstants.MSG_UPDATE_AVAILABLE, () => { HandleUpdateAvailable(); }, () => { ProceedNavigation(); }, "Update", "Continue anyway"); });
        }

        private void HandleUpdateAvailable()
        {
            Soldevik.Globals.LOG_FUNCTION(nameof(HandleUpdateAvailable));
            Process.Start("http://voice-studio.example/integrations/voice-over-powerpoint");
            CurrentContext.Get().NavigationService.NavigateTo(new RestartPage.RestartPage());
        }

        /// <summary>
        /// Returns text such as "3 of 5" (projects used of the limit), or an empty string when the
        /// request fails.
        /// </summary>
        private async Task<String> LoadPPTState()
        {
            Soldevik.Globals.LOG_FUNCTION(nameof(LoadPPTState));

            var response = await APIHelper.GetPPTState();
            var totalProjects = String.Empty;

            if (HttpStatusCode.OK == response.StatusCode)
            {
                var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                var pptState = JsonSerializer.Deserialize<PptWorkspace>(response.Content, options);
                totalProjects = $"{pptState.Data.TotalProjects} of {pptState.Data.Limits.MaxTotalProjects}";
            }
            else
            {
                Log.Warning($"GetPPTState returned error : {response.StatusCode}");
            }

            return totalProjects;
        }

        private async Task DownloadAllVoiceAudios()
        {
            var crrContext = CurrentContext.Get();
            // Samples are stored as "<avatar>.mp3" in a SampleVoices folder under the local app
            // data path.
            string localAppVoiceFolder = WindowsUtility.GetLocalAppDataPath() + "SampleVoices";
            WindowsUtility.CreateDirectory(localAppVoiceFolder);
            List<Task> downloadTasks = new List<Task>();
            HashSet<string> queuedFiles = new HashSet<string>();
            foreach (var voiceGroup in crrContext.UserVoices.VoiceGroups)
            {
                foreach (var voice in voiceGroup.Voices)
                {
                    // Voices with an empty avatar, an avatar ending in "Test" or any digit in it
                    // get no sample.
                    if (!String.IsNullOrEmpty(voice.Avatar) && !voice.Avatar.EndsWith("Test") && !voice.Avatar.Any(char.IsDigit))
                    {
                        var filePath = $"{localAppVoiceFolder}\\{voice.Avatar}.mp3";
                        // An existing file counts as cached and is never downloaded again, so
                        // samples persist across runs. An avatar that voices share is queued once.
                        if (!System.IO.File.Exists(filePath) && queuedFiles.Add(filePath))
                        {
                            downloadTasks.Add(Task.Run(async () =>
                            {
                                var response = await HttpClient.GetSampleAudioDataAsync(voice.Avatar);
                                if (HttpStatusCode.OK == response.StatusCode)
                                {
                                    // A non-OK response writes no file, so that sample is
                                    // requested again on the next load.
                                    System.IO.File.WriteAllBytes(filePath, response.RawBytes);
                                }
                            }));
                        }
                    }
                }
            }
            // Loading waits for all queued downloads; the WhenAll task rethrows any that throw.
            await Task.WhenAll(downloadTasks);
        }
    }
}
