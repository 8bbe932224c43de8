/*
 * Central string constants for API parameter names, document property keys, text markers, dialog
 * titles and messages, and the names, property keys and values of tracked events in the MIXPANEL
 * region.
 */
using System;

namespace Soldevik
{
    /// <summary>
    /// Holds only public const strings, so each value is compiled into the code that uses it, and a
    /// changed value takes effect only once that code is rebuilt.
    /// </summary>
    public class StringConstants
    {
        //Api Params Strings
        public const string CREATE_ACCOUNT = "CREATE_ACCOUNT";
        public const string LOGIN = "LOGIN";
        public const string GRANT_TYPE = "grant_type";
        public const string REFRESH_TOKEN = "refresh_token";
        public const string CONTENT_TYPE = "Content-Type";
        public const string KEY = "key";
        public const string IDTOKEN = "idToken";
        public const string WORKSPACE_ID = "workspaceId";
        public const string ORIGIN = "Origin";

        /// <summary>
        /// Held as a string, not a number, and the limit 1000 is also written into
        /// MSG_MAX_1000_CHARACTERS_REACHED_2 and that constant's name, so a new limit means
        /// changing all three.
        /// </summary>
        public const string MAX_CHARACTER_SUPPORT = "1000";

        /// <summary>
        /// Keys of the custom document properties under which SessionManager stores the project and
        /// workspace ids inside the presentation; presentations already saved hold their ids under
        /// these exact keys.
        /// </summary>
        public const string SOLDEVIK_PROJECT_ID = "SOLDEVIK_PROJECT_ID";
        public const string SOLDEVIK_WORKSPACE_ID = "SOLDEVIK_WORKSPACE_ID";

        /// <summary>
        /// Tag names for pronunciation, pause and block id; TAG_BLOCK_ID is camelCase while the
        /// other two start with a capital.
        /// </summary>
        public const string TAG_PRONUNCIATION = "Pronunciation";
        public const string TAG_PAUSE = "Pause";
        public const string TAG_BLOCK_ID = "blockId";

        /// <summary>
        /// Pause markers in five strengths, from x-weak to x-strong, each written as a bracketed
        /// tag.
        /// </summary>
        public const string PAUSE_EXTRA_WEAK = "[pause x-weak]";
        public const string PAUSE_WEAK = "[pause weak]";
        public const string PAUSE_MEDIUM = "[pause medium]";
        public const string PAUSE_STRONG = "[pause strong]";
        public const string PAUSE_EXTRA_STRONG = "[pause x-strong]";

        /// <summary>
        /// Short codes for block and sub-block, three letters each.
        /// </summary>
        public const string BLOCK = "BLK";
        public const string SUB_BLOCK = "SBL";

        public const string UNTITLED_WORKSPACE = "Untitled Workspace";

        //Toast Related Strings
        public const string TITLE_WARNING = "Warning";
        /// <summary>
        /// Dialog titles; each goes with the MSG_ string on the same topic, such as TITLE_LOGOUT
        /// with MSG_LOGOUT.
        /// </summary>
        public const string TITLE_SESSION_EXPIRED = "Session Expired";
        public const string TITLE_LOGOUT = "Logout";
        public const string TITLE_UPDATE_REQUIRED = "Update Required";
        public const string TITLE_UPDATE_AVAILABLE = "Update Available";

        /// <summary>
        /// Confirmation prompts. The block-deletion, workspace-switch and speaker-notes texts each
        /// warn that existing blocks or sub blocks will be deleted or overwritten.
        /// </summary>
        public const string MSG_EXISTING_BLOCKS_WILL_BE_DELETED = "If you proceed, all the existing block and sub blocks will be deleted, Do you still want to proceed?";
        public const string MSG_SESSION_EXPIRED = "Session Expired, Please login again";
        /// <summary>
        /// Names OK and Retry as the choices, so the dialog that shows it needs buttons with those
        /// labels.
        /// </summary>
        public const string MSG_UNAUTHORIZED = "You do not have access to this project or the project has been deleted, Please press OK to Delink or Retry to Login Again";
        public const string MSG_LOGOUT = "Are you sure you want to logout?";
        public const string MSG_WORKSPACE_SWITCH = "If you switch to a different workspace, all the existing block and sub blocks will be deleted, Do you still want to proceed?";
        public const string MSG_FETCH_SPEAKER_NOTES = "Proceeding will overwrite all existing sub blocks in the current block with new speaker notes. Do you wish to continue?";
        public const string MSG_FETCH_SPEAKER_NOTES_PROJECT = "Proceeding will overwrite all existing blocks in the current presentation with new speaker notes. Do you wish to continue?";
        /// <summary>
        /// Read as two halves around a number, as in "Sub-Block has 1200 characters (exceeds ...";
        /// neither half carries an edge space, so spaces have to be added when they are joined.
        /// </summary>
        public const string MSG_MAX_1000_CHARACTERS_REACHED_1 = "Sub-Block has";
        public const string MSG_MAX_1000_CHARACTERS_REACHED_2 = "characters (exceeds text limit of 1000 characters). Split the Sub-Block to Continue";
        public const string MSG_UPDATE_REQUIRED = "You are using an older version of this plugin which is no longer supported. Please install the latest version";
        public const string MSG_UPDATE_AVAILABLE = "A newer version of this app is available on the Microsoft Store";
        public const string MSG_EMPTY_SUBBLOCKS = "Empty sub blocks found. Please enter text to generate the voiceover.";
        public const string MSG_INTERNET_UNAVAILABLE = "No Internet Connection";
        public const string MSG_DELETE_CUSTOM_PRONUNCIATION = "Are you sure you want to delete the selected custom pronunciation?";

        #region MIXPANEL

        /// <summary>
        /// Event names. Paired Start and Success names mark when an action begins and when it
        /// completes.
        /// </summary>
        public const string MPE_FETCH_SPEAKER_NOTES = "Fetch Speaker Notes Action";
        public const string MPE_CHANGE_WORKSPACE_START = "Change Workspace Start";
        public const string MPE_CHANGE_WORKSPACE_SUCCESS = "Change Workspace Success";
        public const string MPE_ADD_BLOCK = "Add Block";
        public const string MPE_VOICE_SELECTION_START = "Voice Selection Start";
        public const string MPE_VOICE_SELECTION_SUCCESS = "Voice Selection Success";
        public const string MPE_VOICE_TRY = "Voice Try";
        public const string MPE_SPEED_START = "Speed Start";
        public const string MPE_SPEED_SUCCESS = "Speed Success";
        public const string MPE_PITCH_CHANGE_START = "Pitch Change Start";
        public const string MPE_PITCH_CHANGE_SUCCESS = "Pitch Change Success";
        public const string MPE_VOICE_SEARCH_CLICKED = "Voice Search Clicked";
        public const string MPE_VOICE_SEARCH_START = "Voice Search Start";
        public const string MPE_VOICE_SEARCH_SUCCESS = "Voice Search Success";
        public const string MPE_STYLE_START = "Style Start";
        public const string MPE_STYLE_SUCCESS = "Style Success";
        public const string MPE_GENERATE_AUDIO = "Generate Audio";
        public const string MPE_ADD_TO_SLIDE = "Add to Slide";
        public const string MPE_PAUSE_START = "Pause Start";
        public const string MPE_PAUSE_SUCCESS = "Pause Success";
        public const string MPE_PRONUNCIATION_START = "Pronunciation Start";
        public const string MPE_PRONUNCIATION_PREVIEW = "Pronunciation Preview";
        public const string MPE_PRONUNCIATION_SUCCESS = "Pronunciation Success";
        public const string MPE_CUSTOM_PRONUNCIATION_START = "Custom Pronunciation Start";
        public const string MPE_CUSTOM_PRONUNCIATION_PREVIEW = "Custom Pronunciation Preview";
        public const string MPE_CUSTOM_PRONUNCIATION_SUCCESS = "Custom Pronunciation Success";
        public const string MPE_APPLY_SETTINGS_TO_ALL_BLOCKS = "Apply Settings to All Blocks";
        public const string MPE_EXPORT_SRT = "Export SRT";
        public const string MPE_RESET_PROJECT = "Reset Project";
        /// <summary>
        /// Entry-point values; BLOCK and SUBBLOCK are upper case while the rest are title case.
        /// </summary>
        public const string MPE_ENTRY_POINT_NEW_FILE = "New File";
        public const string MPE_ENTRY_POINT_PROJECT = "Project";
        public const string MPE_ENTRY_POINT_LOGIN = "Login";
        public const string MPE_ENTRY_POINT_LAUNCH = "Launch";
        public const string MPE_ENTRY_POINT_SETTINGS = "Settings";
        public const string MPE_ENTRY_POINT_BLOCK = "BLOCK";
        public const string MPE_ENTRY_POINT_SUBBLOCK = "SUBBLOCK";
        public const string MPE_ENTRY_POINT_PRONUNCIATION_DIALOG = "Pronunciation Dialog";
        
        /// <summary>
        /// Property keys for the events above; MPE_WORKSPACEID has the same value as WORKSPACE_ID,
        /// "workspaceId", but the two are separate constants.
        /// </summary>
        public const string MPE_PLAN = "Plan";
        public const string MPE_PLAN_TYPE = "Plan Type";
        public const string MPE_WORKSPACEID = "workspaceId";
        public const string MPE_MEDIUM = "medium";
        public const string MPE_SOURCE = "source";
        public const string MPE_STYLE = "style";
        public const string MPE_ENTRY_POINT = "Entry point";
        public const string MPE_VALUE = "Value";
        public const string MPE_VOICE_AGE_GROUP = "Voice Age Group";
        public const string MPE_VOICE_GENDER = "Voice Gender";
        public const string MPE_VOICE_GRID_COLUMN = "Voice Grid Column";
        public const string MPE_VOICE_GRID_ROW = "Voice Grid Row";
        public const string MPE_VOICE_LANGUAGE = "Voice Language";
        public const string MPE_VOICE_LEVEL = "Voice Level";
        public const string MPE_VOICE_NAME = "Voice Name";
        public const string MPE_VOICE_ID = "Voice ID";
        public const string MPE_QUERY = "query";
        public const string MPE_SYNTHESIS_TIME_IN_SECONDS = "Synthesis Time In Seconds";
        public const string MPE_RTF = "RTF";
        public const string MPE_VOICE_MODEL_VERSION = "Voice Model Version";
        public const string MPE_AUDIO_LENGTH = "Audio Length";
        public const string MPE_SPEED = "Speed";
        public const string MPE_PITCH = "Pitch";
        public const string MPE_DURATION = "Duration";
        public const string MPE_TYPE = "Type";
        public const string MPE_PRONUNCIATION_LEVEL = "Pronunciation Level";
        public const string MPE_ACTION = "Action";
        /// <summary>
        /// Copy action names, one for each setting that can be copied: voice, style, speed and
        /// pitch.
        /// </summary>
        public const string MPE_COPY_VOICE = "Copy Voice";
        public const string MPE_COPY_STYLE = "Copy Style";
        public const string MPE_COPY_SPEED = "Copy Speed";
        public const string MPE_COPY_PITCH = "Copy Pitch";

        /// <summary>
        /// Values for the property keys above; by their names, the level values go with
        /// MPE_VOICE_LEVEL and MPE_PRONUNCIATION_LEVEL.
        /// </summary>
        public const string MPE_SOURCE_VALUE = "Powerpoint";
        public const string MPE_MEDIUM_VALUE = "Addon";
        public const string MPE_VOICE_LEVEL_VALUE_SLIDE = "Slide";
        public const string MPE_VOICE_LEVEL_VALUE_ALL_SLIDES = "All Slides";
        public const string MPE_PRONUNCIATION_LEVEL_VALUE_PROJECT = "Project";
        public const string MPE_PRONUNCIATION_LEVEL_VALUE_SUBBLOCK = "Subblock";
        public const string MPE_TYPE_IPA = "IPA";
        public const string MPE_ALTERNATE_SPELLING = "Alternate Spelling";
        public const string MPE_CUSTOM = "Custom";
        public const string MPE_SMART_SUGGESTION = "Smart Suggestion";
        public const string MPE_DEFAULT = "Default";
        /// <summary>
        /// Action verbs in title case; MPE_ADD and MPE_CREATE are distinct values, as are
        /// MPE_UPDATE and MPE_EDIT.
        /// </summary>
        public const string MPE_ADD = "Add";
        public const string MPE_DELETE = "Delete";
        public const string MPE_UPDATE = "Update";
        public const string MPE_CREATE = "Create";
        public const string MPE_EDIT = "Edit";

        #endregion
    }
}
