/*
 * Wraps the backend calls made through HttpClient, attaching the session's ID token from
 * CurrentContext and, for most calls, the workspace ID and the current project ID. Most methods
 * follow one pattern: log, send the request, and on 401 Unauthorized ask the session to refresh
 * its ID token. If the refresh reports OK, the method resends once, re-reading the token from the
 * session. If the refresh fails, the first response comes back with its StatusCode replaced by the
 * refresh result, so callers only ever inspect StatusCode. GetAudioDataAsync, GetZipFileAsync and
 * GetPluginVersion skip the context and the retry and forward straight to HttpClient.
 */
namespace Soldevik
{
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Holds no state of its own; each method that needs identity calls CurrentContext.Get on every
    /// call, so a workspace or project switch is seen by the next request without any reset here.
    /// </summary>
    public static class APIHelper
    {
        /// <summary>
        /// Get project details asynchronous.
        /// </summary>
        /// <param name="projectId">The project identifier.</param>
        /// <param name="filename">The filename.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> GetProjectDetailsAsync(string projectId, string filename)
        {
            Globals.LOG_FUNCTION();
            // One context object serves the first attempt, the refresh and the retry, but its
            // session fields are read again at each use rather than captured once.
            var context = CurrentContext.Get();
            // projectId and filename come from the caller rather than context.Project, so this
            // call does not need a current project to be set.
            HttpResponse response = await HttpClient.GetProjectDetailsAsync(context.Session.Token.IdToken, projectId, context.Session.WorkspaceId, filename);
            // Only 401 enters the refresh path; every other status, success or error, is returned
            // exactly as HttpClient produced it.
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                // The failed response object is reused to carry the refresh outcome. Example: the
                // first call returns 401 and the refresh returns 400, so the caller gets the body
                // of the 401 call with StatusCode 400, and no retry happens.
                response.StatusCode = context.Session.RefreshIdToken();
                // There is at most one retry; if the retried call is 401 again, that second
                // response is returned without another refresh.
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    // context.Session.Token.IdToken is read again here, so the resend carries
                    // whatever token RefreshIdToken left on the session.
                    response = await HttpClient.GetProjectDetailsAsync(context.Session.Token.IdToken, projectId, context.Session.WorkspaceId, filename);
                }
            }
            return response;
        }
        /// <summary>
        /// Gets the PPT state.
        /// </summary>
        /// <returns></returns>
        public static async Task<HttpResponse> GetPPTState()
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Scoped by token and workspace only; context.Project is not read, so no project needs
            // to be open.
            HttpResponse response = await HttpClient.GetPPTState(context.Session.Token.IdToken, context.Session.WorkspaceId);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.GetPPTState(context.Session.Token.IdToken, context.Session.WorkspaceId);
                }
            }
            return response;
        }
        /// <summary>
        /// Syncs the order block asynchronous.
        /// </summary>
        /// <param name="body">The body.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> SyncOrderBlock(string body)
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Project-scoped: if context.Project is null, reading ProjectId throws
            // NullReferenceException before any request is sent.
            HttpResponse response = await HttpClient.SyncOrderBlockAsync(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, body);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    // The same body string is sent again unchanged; nothing is rebuilt or
                    // re-serialized between the two attempts.
                    response = await HttpClient.SyncOrderBlockAsync(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, body);
                }
            }
            return response;
        }
        /// <summary>
        /// Syncs the block properties asynchronous.
        /// </summary>
        /// <param name="body">The body.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> SyncBlockProperties(string body)
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Same project and workspace scoping as SyncOrderBlock; body is passed through as the
            // caller serialized it.
            HttpResponse response = await HttpClient.SyncBlockPropertiesAsync(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, body);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                // A refresh failure replaces the 401 with the refresh status, so callers cannot
                // tell it apart from an error in the sync itself by the code alone.
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.SyncBlockPropertiesAsync(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, body);
                }
            }
            return response;
        }
        /// <summary>
        /// Syncs the sub block properties asynchronous.
        /// </summary>
        /// <param name="body">The body.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> SyncSubBlockProperties(string body)
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Project-scoped like the block syncs, but it sends sub-block properties through its
            // own HttpClient method.
            HttpResponse response = await HttpClient.SyncSubBlockPropertiesAsync(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, body);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.SyncSubBlockPropertiesAsync(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, body);
                }
            }
            return response;
        }
        /// <summary>
        /// Syncs the sub block order asynchronous.
        /// </summary>
        /// <param name="body">The body.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> SyncSubBlockOrder(string body)
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Same shape as SyncSubBlockProperties; only the HttpClient method that receives the
            // body differs.
            HttpResponse response = await HttpClient.SyncSubBlockOrderAsync(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, body);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.SyncSubBlockOrderAsync(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, body);
                }
            }
            return response;
        }
        /// <summary>
        /// Gets the list of workspaces asynchronous.
        /// </summary>
        /// <returns></returns>
        public static async Task<HttpResponse> GetListOfWorkspacesAsync()
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Sends only the token, with no workspace ID, so this call does not depend on
            // context.Session.WorkspaceId having a value.
            HttpResponse response = await HttpClient.GetListOfWorkspacesAsync(context.Session.Token.IdToken);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.GetListOfWorkspacesAsync(context.Session.Token.IdToken);
                }
            }
            return response;
        }
        /// <summary>
        /// Gets the user state asynchronous.
        /// </summary>
        /// <returns></returns>
        public static async Task<HttpResponse> GetUserState()
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Like GetListOfWorkspacesAsync, this is scoped by the token alone, with no workspace
            // or project.
            HttpResponse response = await HttpClient.GetUserState(context.Session.Token.IdToken);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.GetUserState(context.Session.Token.IdToken);
                }
            }
            return response;
        }
        /// <summary>
        /// Gets the pronunciation suggestions asynchronous.
        /// </summary>
        /// <param name="voiceId">The voice identifier.</param>
        /// <param name="word">The word.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> GetPronunciationSuggestions(string voiceId, string word)
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // voiceId and word are forwarded untouched after the token and workspace ID; no
            // project is involved.
            HttpResponse response = await HttpClient.GetPronunciationSuggestions(context.Session.Token.IdToken, context.Session.WorkspaceId, voiceId, word);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.GetPronunciationSuggestions(context.Session.Token.IdToken, context.Session.WorkspaceId, voiceId, word);
                }
            }
            return response;
        }
        /// <summary>
        /// Gets the user voices asynchronous.
        /// </summary>
        /// <returns></returns>
        public static async Task<HttpResponse> GetUserVoicesAsync()
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Workspace-scoped; the voices returned depend on context.Session.WorkspaceId at the
            // moment of the call.
            HttpResponse response = await HttpClient.GetUserVoicesAsync(context.Session.Token.IdToken, context.Session.WorkspaceId);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.GetUserVoicesAsync(context.Session.Token.IdToken, context.Session.WorkspaceId);
                }
            }
            return response;
        }
        /// <summary>
        /// Renders the sub blocks asynchronous.
        /// </summary>
        /// <param name="requestBody">The request body.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> RenderSubBlocks(string requestBody, CancellationToken cancellationToken = default)
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // cancellationToken reaches both attempts, but RefreshIdToken takes no token, so a
            // cancel that arrives during the refresh only takes effect on the retry; default means
            // no cancellation.
            HttpResponse response = await HttpClient.RenderSubBlocks(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, requestBody, cancellationToken);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.RenderSubBlocks(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, requestBody, cancellationToken);
                }
            }
            return response;
        }
        /// <summary>
        /// Gets the render status of the sub blocks asynchronous.
        /// </summary>
        /// <param name="requestBody">The request body.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> RenderSubBlocksStatus(string requestBody, CancellationToken cancellationToken = default)
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Status checks are separate requests carrying their own body; they get the same
            // single refresh-and-retry as RenderSubBlocks.
            HttpResponse response = await HttpClient.RenderSubBlocksStatus(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, requestBody, cancellationToken);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.RenderSubBlocksStatus(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, requestBody, cancellationToken);
                }
            }
            return response;
        }
        /// <summary>
        /// Gets the check pronunciation asynchronous.
        /// </summary>
        /// <param name="voiceId">The voice identifier.</param>
        /// <param name="requestBody">The request body.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> GetCheckPronunciationAsync(string voiceId, string requestBody, CancellationToken cancellationToken = default)
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Passes the project ID and voiceId but no workspace ID, unlike the other
            // project-scoped calls; context.Project must still be set.
            HttpResponse response = await HttpClient.GetCheckPronunciationAsync(context.Session.Token.IdToken, context.Project.ProjectId, voiceId, requestBody, cancellationToken);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.GetCheckPronunciationAsync(context.Session.Token.IdToken, context.Project.ProjectId, voiceId, requestBody, cancellationToken);
                }
            }
            return response;
        }
        /// <summary>
        /// Syncs the pronunciation asynchronous.
        /// </summary>
        /// <param name="requestBody">The request body.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> SyncPronunciationAsync(string requestBody)
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Workspace-scoped only; requestBody is sent as given on both attempts.
            HttpResponse response = await HttpClient.SyncPronunciationAsync(context.Session.Token.IdToken, context.Session.WorkspaceId, requestBody);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.SyncPronunciationAsync(context.Session.Token.IdToken, context.Session.WorkspaceId, requestBody);
                }
            }
            return response;
        }
        /// <summary>
        /// Pronunciations the library asynchronous.
        /// </summary>
        /// <returns></returns>
        public static async Task<HttpResponse> PronunciationLibraryAsync()
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Takes no arguments from the caller; the library requested is fixed by the session's
            // workspace ID.
            HttpResponse response = await HttpClient.PronunciationLibraryAsync(context.Session.Token.IdToken, context.Session.WorkspaceId);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.PronunciationLibraryAsync(context.Session.Token.IdToken, context.Session.WorkspaceId);
                }
            }
            return response;
        }
        /// <summary>
        /// Saves the pronunciations bulk asynchronous.
        /// </summary>
        /// <param name="requestBody">The request body.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> SavePronunciationsBulkAsync(string requestBody)
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // The workspace ID comes before the project ID here, the reverse of the sync and
            // render calls, so keep this order when editing either side.
            HttpResponse response = await HttpClient.SavePronunciationsBulkAsync(context.Session.Token.IdToken, context.Session.WorkspaceId, context.Project.ProjectId, requestBody);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.SavePronunciationsBulkAsync(context.Session.Token.IdToken, context.Session.WorkspaceId, context.Project.ProjectId, requestBody);
                }
            }
            return response;
        }
        /// <summary>
        /// Gets the audio data asynchronous.
        /// </summary>
        /// <param name="audioUrl">The audio URL.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> GetAudioDataAsync(string audioUrl, CancellationToken cancellationToken = default)
        {
            Globals.LOG_FUNCTION();
            // Uses the URL as given with no token and no context, so a 401 from this call is
            // returned directly and never triggers a refresh.
            HttpResponse response = await HttpClient.GetAudioDataAsync(audioUrl, cancellationToken);
            return response;
        }
        /// <summary>
        /// Exports the transcription file asynchronous.
        /// </summary>
        /// <param name="requestBody">The request body.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> ExportTranscriptionFileAsync(string requestBody)
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Project-scoped export; the order of token, project ID, workspace ID and body matches
            // the sync calls.
            HttpResponse response = await HttpClient.ExportTranscriptionFileAsync(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, requestBody);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.ExportTranscriptionFileAsync(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, requestBody);
                }
            }
            return response;
        }
        /// <summary>
        /// Exports the text file status asynchronous.
        /// </summary>
        /// <param name="taskId">The task identifier.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> ExportTextFileStatusAsync(string taskId)
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // taskId is forwarded after the project and workspace IDs; the status is fetched by
            // this separate request.
            HttpResponse response = await HttpClient.ExportTextFileStatusAsync(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, taskId);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.ExportTextFileStatusAsync(context.Session.Token.IdToken, context.Project.ProjectId, context.Session.WorkspaceId, taskId);
                }
            }
            return response;
        }
        /// <summary>
        /// Posts the mix panel events asynchronous.
        /// </summary>
        /// <param name="requestBody">The request body.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> PostMixPanelEventsAsync(string requestBody) 
        {
            Globals.LOG_FUNCTION();
            var context = CurrentContext.Get();
            // Event posts go through the same authenticated refresh-and-retry path as data calls,
            // scoped to the workspace.
            HttpResponse response = await HttpClient.PostMixPanelEventsAsync(context.Session.Token.IdToken, context.Session.WorkspaceId, requestBody);
            if (HttpStatusCode.Unauthorized == response.StatusCode)
            {
                response.StatusCode = context.Session.RefreshIdToken();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response = await HttpClient.PostMixPanelEventsAsync(context.Session.Token.IdToken, context.Session.WorkspaceId, requestBody);
                }
            }
            return response;
        }
        /// <summary>
        /// Gets the zip file asynchronous.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns></returns>
        public static async Task<HttpResponse> GetZipFileAsync(string url)
        {
            Globals.LOG_FUNCTION();
            // No token, context or cancellation token; the URL is fetched as is and any status is
            // returned unchanged.
            HttpResponse response = await HttpClient.GetZipFileAsync(url);
            return response;
        }
        /// <summary>
        /// Gets the plugin version.
        /// </summary>
        /// <returns></returns>
        public static async Task<HttpResponse> GetPluginVersion()
        {
            Globals.LOG_FUNCTION();
            // Takes no session or context, so it can run whether or not CurrentContext holds a
            // signed-in session.
            HttpResponse response = await HttpClient.GetPluginVersion();
            return response;
        }
    }
}
