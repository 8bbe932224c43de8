/*
 * Central string constants for the add-in's web endpoints, API paths, token-refresh settings,
 * content types, and CORS header and method names. Nothing here is computed at run time, so
 * callers build request URLs by joining a base value with a path.
 */
namespace Soldevik
{
    public class ClientConfig
    {

        public const string BASE_URL = "https://voicestudio.example/";
        public  const string BASE_URL_PROD = "https://voicestudio.example/Prod/";
        public const string SOLDEVIK_LOGIN_URL = "https://voicestudio.example/studio/login?";
        /// <summary>
        /// Ends with a slash, so the generic paths below, which have none, join to it with exactly
        /// one separator; a path starting with a slash would give two.
        /// </summary>
        public const string BASE_API_URL  = "https://api.voicestudio.example/";
        /// <summary>
        /// Has no trailing slash, matching the scheme-plus-host form of an origin value.
        /// </summary>
        public const string CORS_ALLOWED_URL  = "https://voicestudio.example";
        public const string PRICING_URL  = "https://voicestudio.example/pricing";
        public const string ASSETS_VOICES_PATH  = "https://voicestudio.example/public-assets/voice/";
        public const string HELP_URL  = "https://help.voicestudio.example/";
        public const string LINK_VOICE_OVER_PPT = "http://voicestudio.example/integrations/voice-over-powerpoint";
        public const string CONTACT_US_URL  = "https://voicestudio.example/enterprise";
        public const string TYPE_PPT_PLUGIN  = "ppt-plugin";
        public const string LOCALHOST  = "http://localhost";
        /// <summary>
        /// Ends in an open query parameter, so the project name is appended directly after the
        /// equals sign.
        /// </summary>
        public const string CREATE_PROJECT_PATH  = "/Prod/factory/create/project?projectName=";
        /// <summary>
        /// The trailing slash leaves room for an identifier to be appended.
        /// </summary>
        public const string PROJECT_PATH  = "/Prod/v2/project/";
        public  const string WORKSPACE_STATE_PATH = "/Prod/workspace/state";
        public  const string PPT_STATE_PATH = "/Prod/ppt/state";
        public  const string PING_PATH = "/Prod/ping";
        public  const string PROD_PPT_PROJECT_PATH = "/Prod/ppt/project/";
        public  const string ASYNC_RENDER_STATUS_PATH = "generic/async-render-status";
        public  const string LIST_WORKSPACES_PATH = "generic/list-workspaces";
        public  const string GENERIC_USER_VOICES_PATH = "generic/user/voices";
        public  const string USER_STATE_PATH = "generic/user/state";
        /// <summary>
        /// The sync and render fragments begin with a slash and carry no Prod or generic prefix, so
        /// on their own they are not full paths.
        /// </summary>
        public const string SYNC_SUB_BLOCK_PROPERTIES= "/sync-sub-block-properties";
        public const string SYNC_SUB_BLOCK_ORDER= "/sync-sub-block-order";
        public const string SYNC_ORDER_BLOCK = "/sync-order/BLOCK";
        public  const string SYNC_BLOCK_PROPERTIES = "/sync-block-properties";
        public const string PRONUNCIATION_SUGGEST_PATH = "/Prod/v2/pronunciation/suggest";
        public  const string PRONUNCIATION_SYNC_PATH = "/Prod/v2/pronunciation/sync/PRIVATE";
        public  const string PRONUNCIATION_LIBRARY_PATH = "/Prod/v2/pronunciation/library";
        public const string RENDER_SUB_BLOCKS = "/render-sub-blocks";
        public const string RENDER_SUB_BLOCKS_STATUS = "/render-sub-blocks-status";
        public const string GENERIC_WORKSPACE_PATH = "/generic/workspace/";
        /// <summary>
        /// Host and path are kept apart; the token endpoint is this value followed by the token
        /// path.
        /// </summary>
        public  const string FIREBASE_REFRESH_ENDPOINT = "https://securetoken.googleapis.com";
        public const string FIREBASE_KEY = "YOUR_FIREBASE_API_KEY";
        public  const string FIREBASE_TOKEN_PATH = "/v1/token";
        public  const string APPLICATION_X_WWW_FORM_URLENCODED = "application/x-www-form-urlencoded";
        public  const string APPLICATION_JSON = "application/json";
        public  const string WINDOWS_PLUGIN = "WINDOWS_PLUGIN";
        public  const string HTTP_METHOD_OPTIONS = "OPTIONS";
        public  const string HTTP_METHOD_POST = "POST";
        public  const string ACCESS_CONTROL_ALLOW_ORIGIN = "Access-Control-Allow-Origin";
        public const string ACCESS_CONTROL_ALLOW_METHODS = "Access-Control-Allow-Methods";
        public const string ACCESS_CONTROL_ALLOW_HEADERS = "Access-Control-Allow-Headers";
        public  const string CHECK_PPT_VERSION = "/windows/check-ppt-version";
    }
}
