/*
 * Keeps the signed-in user's tokens and the workspace and project ids tied to the open
 * presentation. On construction it loads tokens from LocalCache and reads both ids from the
 * presentation's custom document properties. Sign-in opens a login URL in the browser and waits on
 * a local HttpServer for the token JSON, which is then cached. RefreshIdToken trades the refresh
 * token for a new id token. The Set and Delete methods keep the in-memory ids and the document
 * properties in step.
 */
using System;
using System.Net;
using System.Text.Json;
using Microsoft.Office.Core;

namespace Soldevik
{
    public class SessionManager
    {
        public Tokens Token { get; private set; }
        public string WorkspaceId { get; set; }
        public string ProjectId { get; set; }

        private readonly HttpServer Server;
        private readonly LocalCache Cache;
        private CustomDocumentProps DocumentProperty { get; set; }
    
        /// <summary>
        /// Reads the active presentation, so it expects a presentation to be open; tokens are
        /// loaded from the cache before the two ids are read back.
        /// </summary>
        public SessionManager()
        {
            Globals.LOG_FUNCTION();

            Server = new HttpServer();
            Cache = new LocalCache();
            Token = new Tokens();

            DocumentProperty = new CustomDocumentProps(melvebex.Globals.ThisAddIn.Application.ActivePresentation);

            UpdateTokensFromCache();
            WorkspaceId = GetWorkspaceId();
            ProjectId = GetProjectId();
        }

        /// <summary>
        /// True only when both tokens are non-empty; an id token alone, or a refresh token alone,
        /// counts as no session.
        /// </summary>
        public bool DoesUserSessionExist()
        {
            Globals.LOG_FUNCTION();
            
            bool retVal = true;
            if (string.IsNullOrEmpty(Token.IdToken) || string.IsNullOrEmpty(Token.RefreshToken))
            {
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Blocks until the local listener returns. It picks a free port, opens the login URL that
        /// carries that port, then waits on StartListening. An empty reply gives false. Otherwise
        /// the reply is read with web JSON defaults (camelCase, case-insensitive), the tokens are
        /// cached, and the result is whether both came back non-empty.
        /// </summary>
        public bool CreateUserSession(string type)
        {
            Globals.LOG_FUNCTION();

            int availablePort = Utilities.GetUnusedPort();
            var url = ConstructLoginUrl(type, availablePort);

            var server_url = $"http://localhost:{availablePort}/";

            System.Diagnostics.Process.Start(url);   //The url to login

            var authenticationResponse = Server.StartListening(server_url);
            
            if (authenticationResponse.Length == 0)
            {
                return false;
            }

            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);

            Token = JsonSerializer.Deserialize<Tokens>(authenticationResponse, options);

            Cache.Store(new CacheData(Token.IdToken, Token.RefreshToken));
            
            bool retVal = true;
            if (string.IsNullOrEmpty(Token.IdToken) || string.IsNullOrEmpty(Token.RefreshToken))
            {
                retVal = false;
            }
            return retVal;

        }

        public void AbortSessionCreation()
        {
            Globals.LOG_FUNCTION();
            Server.StopListening();
        }

        /// <summary>
        /// The source tag and the port are each UTF-8 encoded and then Base64 encoded before being
        /// appended; port 5000, for instance, becomes "NTAwMA==".
        /// </summary>
        public string ConstructLoginUrl(string type, int port)
        {
            string source = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ClientConfig.TYPE_PPT_PLUGIN));
            string encodedPort = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(port.ToString()));

            return HttpClient.ServiceUrl("https://studio.example/") + "studio/login?type=" + type + "&source=" + source + "&port=" + encodedPort;
        }

        public void SetProjectId(string projectId)
        {
            ProjectId = projectId;
            DocumentProperty.UpdateId(StringConstants.SOLDEVIK_PROJECT_ID, projectId);
        }

        public string GetProjectId()
        {
            return DocumentProperty.GetId(StringConstants.SOLDEVIK_PROJECT_ID);
        }

        public void DeleteProjectId()
        {
            ProjectId = string.Empty;
            DocumentProperty.DeleteId(StringConstants.SOLDEVIK_PROJECT_ID);
        }

        public void SetWorkspaceId(string workspaceId)
        {
            WorkspaceId = workspaceId;
            DocumentProperty.UpdateId(StringConstants.SOLDEVIK_WORKSPACE_ID, workspaceId);
        }

        public string GetWorkspaceId()
        {
            return DocumentProperty.GetId(StringConstants.SOLDEVIK_WORKSPACE_ID);
        }

        public void DeleteWorkspaceId()
        {
            WorkspaceId = string.Empty;
            DocumentProperty.DeleteId(StringConstants.SOLDEVIK_WORKSPACE_ID);
        }

        /// <summary>
        /// Does the same as SetWorkspaceId.
        /// </summary>
        public void UpdateWorkspaceId(string workspaceId)
        {
            WorkspaceId = workspaceId;
            DocumentProperty.UpdateId(StringConstants.SOLDEVIK_WORKSPACE_ID, workspaceId);
        }

        /// <summary>
        /// Writes the blanked tokens to the cache too, so a later SessionManager loads empty tokens
        /// and DoesUserSessionExist returns false.
        /// </summary>
        public void DeleteTokens()
        {
            Globals.LOG_FUNCTION();
            Token.IdToken = string.Empty;
            Token.RefreshToken = string.Empty;
            Cache.Store(new CacheData(Token.IdToken, Token.RefreshToken));
        }
        
        private void UpdateTokensFromCache()
        {
            Globals.LOG_FUNCTION();
            var cachedData = Cache.Retrieve();
            Token.IdToken = cachedData.IdToken;
            Token.RefreshToken = cachedData.RefreshToken;
        }
        
        /// <summary>
        /// On 200 OK only the id token is replaced, read from the response's "id_token" property,
        /// and it is cached together with the kept refresh token. Any other status leaves the
        /// tokens as they are and is returned for the caller to act on.
        /// </summary>
        public HttpStatusCode RefreshIdToken()
        {
            Globals.LOG_FUNCTION();
            string response = "";
            Serilog.Log.Information("Idtoken has expired, trying to refresh");
            var statusCode = HttpClient.RefreshIdToken(Token.RefreshToken, ref response);
            if (HttpStatusCode.OK == statusCode)
            {
                using var jsonDoc = JsonDocument.Parse(response);
                Token.IdToken = jsonDoc.RootElement.GetProperty("id_token").GetString();
                Serilog.Log.Information("Refresh successful, caching IdToken");
                Cache.Store(new CacheData(Token.IdToken, Token.RefreshToken));
            }
            else {
                Serilog.Log.Warning($"RefreshIdtoken has also expired = {statusCode}");
            }
            return statusCode;
        }
    }
}
