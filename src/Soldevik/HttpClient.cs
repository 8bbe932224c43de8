/*
 * Wraps the remote service's HTTP endpoints in static methods built on RestSharp. Three shared
 * clients are made once from configured roots, and a few calls build their own client for an
 * absolute URL. Each public method first resets the process TLS setting, then builds a request
 * from a path, headers (origin, id token, workspace) and an optional JSON body, and awaits it.
 * Text replies go through ExtractResponse into an HttpResponse. The audio and zip downloads copy
 * RawBytes instead. RefreshIdToken alone is synchronous and reports its result through a ref
 * parameter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Soldevik
{
    /// <summary>
    /// Nothing is cached between calls apart from the three clients, so the methods can be called
    /// in any order. Callers pass the id token into every authenticated call.
    /// </summary>
    public static class HttpClient
    {
        /// <summary>
        /// Static initializers run once, when the type is first used, so SOLDEVIK_SERVICE_URL is
        /// read for these clients only at that moment; RefreshIdToken reads it again on every call.
        /// This client serves the project, sync, render, pronunciation and export paths.
        /// </summary>
        private static readonly RestClient BaseUrlClient = new RestClient(ServiceUrl(ClientConfig.BASE_URL));
        /// <summary>
        /// Serves the version check, user state, workspace list, user voices and event posting.
        /// </summary>
        private static readonly RestClient APIClient = new RestClient(ServiceUrl(ClientConfig.BASE_API_URL));
        /// <summary>
        /// Voice clips resolve under public-assets/voice/ of the base host. When the override is
        /// set, the folder is appended to the override root instead, which is why that root has to
        /// end in '/'.
        /// </summary>
        private static readonly RestClient VoiceAPIClient = new RestClient(ServiceUrl(ClientConfig.BASE_URL) + "public-assets/voice/");

        /// <summary>
        /// The setting SOLDEVIK_SERVICE_URL (a root ending in "/"), when set, stands for every
        /// service host; unset, the host given is used.
        /// </summary>
        internal static string ServiceUrl(string root)
        {
            return Environment.GetEnvironmentVariable("SOLDEVIK_SERVICE_URL") ?? root;
        }

        /// <summary>
        /// Unauthenticated GET on the API client: no origin or token header is sent.
        /// </summary>
        public static async Task<HttpResponse> GetPluginVersion()
        {
            SetSecurityProtocol();
            var request = new RestRequest(ClientConfig.CHECK_PPT_VERSION, Method.Get);
            var response = await APIClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Unlike the other calls this one is synchronous and blocks the caller. Only a 200 writes
        /// the reply body into responseContent. Any other status is returned as is and
        /// responseContent keeps the value the caller passed in, so check the return value before
        /// reading it.
        /// </summary>
        public static HttpStatusCode RefreshIdToken(string refreshToken, ref string responseContent)
        {
            SetSecurityProtocol();

            // A client built per call against the token host (or the override root), separate from
            // the shared clients, so FIREBASE_TOKEN_PATH is resolved against that host.
            var client = new RestClient(ServiceUrl("https://securetoken.googleapis.com/"));
            var request = new RestRequest(ClientConfig.FIREBASE_TOKEN_PATH, Method.Post);
            request.AddQueryParameter(StringConstants.KEY, "YOUR_API_KEY");
            // The grant type and refresh token travel as query parameters. A null token is sent as
            // an empty value rather than throwing.
            request.AddQueryParameter(StringConstants.GRANT_TYPE, StringConstants.REFRESH_TOKEN);
            request.AddQueryParameter(StringConstants.REFRESH_TOKEN, refreshToken ?? "");
            var response = client.Execute(request);
            // Starts as OK so the success branch can return it unchanged.
            HttpStatusCode statusCode = HttpStatusCode.OK;
            if (response.StatusCode == statusCode)
            {
                responseContent = response.Content;
            }
            else
            {
                statusCode = response.StatusCode;
            }

            return statusCode;
        }

        /// <summary>
        /// Returns bytes rather than text, so it skips ExtractResponse and Content, ResponseCode
        /// and DateTime stay unset. For example, voiceAvatar "amy" requests amy.mp3 under the voice
        /// folder. On a non-2xx status RawBytes stays null, but StatusCode still reports the
        /// failure.
        /// </summary>
        public static async Task<HttpResponse> GetSampleAudioDataAsync(string voiceAvatar)
        {
            SetSecurityProtocol();
            var request = new RestRequest($"{voiceAvatar}.mp3", Method.Get);
            var response = await VoiceAPIClient.ExecuteAsync(request);

            HttpResponse res = new HttpResponse();
            res.StatusCode = response.StatusCode;
            if (response.IsSuccessStatusCode)
            {
                res.RawBytes = response.RawBytes;
            }
            else
            {
                Serilog.Log.Error($"Failed to download audio. Status Code: {response.StatusCode}, Error Message: {response.ErrorMessage}");
            }
            return res;
        }

        public static async Task<HttpResponse> GetAudioDataAsync(string audioUrl, CancellationToken cancellationToken)
        {
            SetSecurityProtocol();
            //API Request
            var client = new RestClient(audioUrl);
            // With audioUrl as the client's base and an empty resource, the request goes to that
            // URL as given. Cancelling the token cancels the wait for the reply.
            var request = new RestRequest("", Method.Get);
            var response = await client.ExecuteAsync(request, cancellationToken);

            HttpResponse res = new HttpResponse();
            res.StatusCode = response.StatusCode;
            if (response.IsSuccessStatusCode)
            {
                res.RawBytes = response.RawBytes;
            }
            else
            {
                Serilog.Log.Error($"Failed to download audio. Status Code: {response.StatusCode}, Error Message: {response.ErrorMessage}");
            }
            return res;
        }

        /// <summary>
        /// GET on the API client with origin and id-token headers. A null token goes out as an
        /// empty header, so rejecting it is left to the server.
        /// </summary>
        public static async Task<HttpResponse> GetUserState(string idToken)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest(ClientConfig.USER_STATE_PATH, Method.Get);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            var response = await APIClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Same request shape as GetUserState, on the workspace list path.
        /// </summary>
        public static async Task<HttpResponse> GetListOfWorkspacesAsync(string idToken)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest(ClientConfig.LIST_WORKSPACES_PATH, Method.Get);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            var response = await APIClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// A POST on the base client with the ids placed in the path. For example, project p1 and
        /// voice v2 give Prod/project/p1/check-pronunciation/v2. This call, the two render calls
        /// and the audio download are the only ones that accept a cancellation token.
        /// </summary>
        public static async Task<HttpResponse> GetCheckPronunciationAsync(string idToken, string projectId, string voiceId, string requestBody, CancellationToken cancellationToken)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest($"Prod/project/{projectId}/check-pronunciation/{voiceId}", Method.Post);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddJsonBody(requestBody);
            var response = await BaseUrlClient.ExecuteAsync(request, cancellationToken);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Unlike most calls here, no origin header is sent. Interpolating the id token turns null
        /// into an empty header, as ?? "" does elsewhere. projectId is appended directly to the
        /// configured path prefix.
        /// </summary>
        public static async Task<HttpResponse> GetProjectDetailsAsync(string idToken, string projectId, string workspaceId, string filename)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest(ClientConfig.PROD_PPT_PROJECT_PATH + projectId, Method.Post);
            request.AddHeader(StringConstants.IDTOKEN, $"{idToken}");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            // The filename is wrapped in double quotes so the body is a JSON string literal;
            // deck.pptx becomes "deck.pptx".
            request.AddJsonBody("\"" + filename + "\"");
            var response = await BaseUrlClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// A POST with no body: only the token and workspace headers identify the caller.
        /// </summary>
        public static async Task<HttpResponse> GetPPTState(string idToken, string workspaceId)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest(ClientConfig.PPT_STATE_PATH, Method.Post);
            request.AddHeader(StringConstants.IDTOKEN, $"{idToken}");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            var response = await BaseUrlClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Each v2 sync call posts the caller's requestBody as JSON to a project-scoped path, with
        /// origin, token and workspace headers. The body is passed through as given, so its shape
        /// is the caller's responsibility.
        /// </summary>
        public static async Task<HttpResponse> SyncSubBlockPropertiesAsync(string idToken, string projectId, string workspaceId, string requestBody)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest($"/Prod/v2/project/{projectId}/sync-sub-block-properties", Method.Post);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            request.AddJsonBody(requestBody);
            var response = await BaseUrlClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Same pattern as SyncSubBlockPropertiesAsync, on the sub-block order path.
        /// </summary>
        public static async Task<HttpResponse> SyncSubBlockOrderAsync(string idToken, string projectId, string workspaceId, string requestBody)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest($"/Prod/v2/project/{projectId}/sync-sub-block-order", Method.Post);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            request.AddJsonBody(requestBody);
            var response = await BaseUrlClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// The BLOCK segment is fixed in the path, so only block order is synced through this
        /// method.
        /// </summary>
        public static async Task<HttpResponse> SyncOrderBlockAsync(string idToken, string projectId, string workspaceId, string requestBody)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest($"/Prod/v2/project/{projectId}/sync-order/BLOCK", Method.Post);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            request.AddJsonBody(requestBody);
            var response = await BaseUrlClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Same pattern as the other v2 sync calls, on the block properties path.
        /// </summary>
        public static async Task<HttpResponse> SyncBlockPropertiesAsync(string idToken, string projectId, string workspaceId, string requestBody)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest($"/Prod/v2/project/{projectId}/sync-block-properties", Method.Post);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            request.AddJsonBody(requestBody);
            var response = await BaseUrlClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// A GET with the word as a query parameter, which RestSharp URL-encodes, so spaces or
        /// accented letters go out percent-encoded. voiceId is placed in the path.
        /// </summary>
        public static async Task<HttpResponse> GetPronunciationSuggestions(string idToken, string workspaceId, string voiceId, string word)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest($"/Prod/v2/pronunciation/suggest/{voiceId}", Method.Get);
            request.AddQueryParameter("word", word);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            var response = await BaseUrlClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Here workspaceId goes into the path rather than a header, and the call runs on the API
        /// client.
        /// </summary>
        public static async Task<HttpResponse> GetUserVoicesAsync(string idToken, string workspaceId)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest($"generic/user/voices/{workspaceId}", Method.Get);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            var response = await APIClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Posts the render request with the standard three headers. The cancellation token is
        /// passed to RestSharp so a caller can abandon a long render request.
        /// </summary>
        public static async Task<HttpResponse> RenderSubBlocks(string idToken, string projectId, string workspaceId, string requestBody, CancellationToken cancellationToken)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest($"/Prod/v2/project/{projectId}/render-sub-blocks", Method.Post);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            request.AddJsonBody(requestBody);
            var response = await BaseUrlClient.ExecuteAsync(request, cancellationToken);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Also a POST carrying a JSON body, and it is cancellable like RenderSubBlocks.
        /// </summary>
        public static async Task<HttpResponse> RenderSubBlocksStatus(string idToken, string projectId, string workspaceId, string requestBody, CancellationToken cancellationToken)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest($"/Prod/v2/project//{projectId}/render-sub-blocks-status", Method.Post);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            request.AddJsonBody(requestBody);
            var response = await BaseUrlClient.ExecuteAsync(request, cancellationToken);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Uses a fixed configured path. The workspace travels in a header and the body is the
        /// caller's JSON.
        /// </summary>
        public static async Task<HttpResponse> SyncPronunciationAsync(string idToken, string workspaceId, string requestBody)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest(ClientConfig.PRONUNCIATION_SYNC_PATH, Method.Post);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            request.AddJsonBody(requestBody);
            var response = await BaseUrlClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// A GET with no body. The library is selected only by the workspace header.
        /// </summary>
        public static async Task<HttpResponse> PronunciationLibraryAsync(string idToken, string workspaceId)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest(ClientConfig.PRONUNCIATION_LIBRARY_PATH, Method.Get);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            var response = await BaseUrlClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Posts the caller's bulk pronunciation JSON to a project-scoped path.
        /// </summary>
        public static async Task<HttpResponse> SavePronunciationsBulkAsync(string idToken, string workspaceId, string projectId, string requestBody)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest($"/Prod/project/{projectId}/save-pronunciations-bulk", Method.Post);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            request.AddJsonBody(requestBody);
            var response = await BaseUrlClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Posts the export request. The reply goes through ExtractResponse, so fields from a JSON
        /// reply land in ResponseCode, ResponseMessage and Extra.
        /// </summary>
        public static async Task<HttpResponse> ExportTranscriptionFileAsync(string idToken, string projectId, string workspaceId, string requestBody)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest($"/Prod/project/{projectId}/export-transcription-file", Method.Post);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            request.AddJsonBody(requestBody);
            var response = await BaseUrlClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// A GET with both projectId and taskId in the path, for example project p1 and task t9
        /// give export-text-file-status/t9 under p1.
        /// </summary>
        public static async Task<HttpResponse> ExportTextFileStatusAsync(string idToken, string projectId, string workspaceId, string taskId)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest($"/Prod/project/{projectId}/export-text-file-status/{taskId}", Method.Get);
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            var response = await BaseUrlClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Posts an event payload on the API client with the same three headers as the other
        /// authenticated calls.
        /// </summary>
        public static async Task<HttpResponse> PostMixPanelEventsAsync(string idToken, string workspaceId, string requestBody)
        {
            SetSecurityProtocol();

            //API Request
            var request = new RestRequest("/generic/send-event", Method.Post);
            request.AddHeader(StringConstants.IDTOKEN, idToken ?? "");
            request.AddHeader(StringConstants.ORIGIN, ClientConfig.WINDOWS_PLUGIN);
            request.AddHeader(StringConstants.WORKSPACE_ID, workspaceId ?? "");
            request.AddJsonBody(requestBody);
            var response = await APIClient.ExecuteAsync(request);
            return ExtractResponse(response);
        }

        /// <summary>
        /// Same pattern as GetAudioDataAsync, but with no cancellation token and its own log text.
        /// </summary>
        public static async Task<HttpResponse> GetZipFileAsync(string audioUrl)
        {
            SetSecurityProtocol();

            //API Request
            var client = new RestClient(audioUrl);
            var request = new RestRequest("", Method.Get);
            var response = await client.ExecuteAsync(request);

            HttpResponse res = new HttpResponse();
            res.StatusCode = response.StatusCode;
            if (response.IsSuccessStatusCode)
            {
                res.RawBytes = response.RawBytes;
            }
            else
            {
                Serilog.Log.Error($"Failed to download zip file. Status Code: {response.StatusCode}, Error Message: {response.ErrorMessage}");
            }
            return res;
        }

        // Private Methods

        private static HttpResponse ExtractResponse(RestResponse response)
        {
            // Used by every text-returning call. The HTTP status is always copied, but the body is
            // handled differently on success and failure.
            HttpResponse res = new HttpResponse();
            res.StatusCode = response.StatusCode;

            if (response.IsSuccessStatusCode)
            {
                res.Content = response.Content;
                // Takes the first header named exactly "Date" and stores its value as text. If
                // there is none, DateTime stays null.
                var dateString = response.Headers.Where(x => x.Name == "Date").Select(x => x.Value).FirstOrDefault();
                if(dateString != null)
                res.DateTime = dateString.ToString();
            }
            else
            {
                // On failure a null body becomes an empty string, so the JSON check below and
                // callers never see null Content here.
                res.Content = string.IsNullOrEmpty(response.Content) ? string.Empty : response.Content;
                Serilog.Log.Error($"Request failed, ErrorMessage = {response.ErrorMessage}, StatusCode = {response.StatusCode}, Content = {res.Content}");
            }

            // A JSON object body carries the service's response code, message and extra data.
            if (!string.IsNullOrEmpty(res.Content) && res.Content.TrimStart().StartsWith("{"))
            {
                try
                {
                    // With the web defaults, property names match case-insensitively, so a reply
                    // like {"responseMessage":"ok"} fills ResponseMessage. A body that starts with
                    // '{' but is not valid JSON throws JsonException. That exception is caught
                    // below and leaves these three fields at their defaults, while Content still
                    // holds the raw text.
                    var baseResponse = System.Text.Json.JsonSerializer.Deserialize<CommonBaseResponse>(res.Content, new JsonSerializerOptions(JsonSerializerDefaults.Web));
                    res.ResponseCode = baseResponse.ResponseCode;
                    res.ResponseMessage = baseResponse.ResponseMessage;
                    res.Extra = baseResponse.Extra;
                }
                catch (System.Text.Json.JsonException e)
                {
                    // Logged only as a warning: the HTTP status and Content are still returned.
                    Serilog.Log.Warning($"Response body is not a service response: {e.Message}");
                }
            }

            return res;
        }

        private static void SetSecurityProtocol()
        {
            // This sets ServicePointManager's process-wide value and rewrites it before every
            // request, so it also applies to other code in the process that uses
            // ServicePointManager.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

    }
}
