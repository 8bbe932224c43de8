/*
 * Holds the state the add-in shares across its parts: the active presentation and dispatcher, the
 * session and TTS managers, navigation, the voice cache, voice and pronunciation lookups, user and
 * plan flags, and a toast callback. Most members are plain settable properties. The Initialize
 * methods build the services, and Manager and Session can be set only through them. The TTS
 * manager takes a session as an argument, so a session has to be built first and passed in. The
 * static InitializeLogger sets up the process-wide Serilog logger that LOG_FUNCTION and the other
 * classes write to.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Office.Interop.PowerPoint;
using melvebex;
using Serilog;
using Serilog.Sinks.File;
using System.Collections.Generic;
using Serilog.Sinks.EventLog;
using System;
using System.IO;
using Soldevik.Another;

namespace Soldevik
{
    public class Globals : Interfaces.IAppContext
    {
        public Presentation ThisPresentation { get; set; }
        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Manager and Session have private setters, so outside code replaces them only by calling
        /// InitializeTTSManager or InitializeSession.
        /// </summary>
        private TTSManager _manager;
        public TTSManager Manager
        {
            get { return _manager; }
            private set { _manager = value; }
        }

        private SessionManager _session;
        public SessionManager Session
        {
            get { return _session; }
            private set { _session = value; }
        }

        private ProjectV2 _project;
        public ProjectV2 Project
        {
            get { return _project; }
            set { _project = value; }
        }

        private NavigationService navigationService;
        public NavigationService NavigationService
        {
            get { return navigationService; }
            set { navigationService = value; }
        }

        public TaskPaneControl TaskPaneControl { get; set; }
        public VoiceCache VoiceCache { get; set; }
        public SimpleUserVoiceResponse UserVoices { get; set; }
        public SimpleUserResponse UserState { get; set; }
        public List<string> LanguageAccent { get; set; }
        public List<Pronunciation> PronunciationList { get; set; }
        public Dictionary<string, List<Voice>> LanguageVoicesMap { get; set; }
        public Dictionary<string, Voice> VoiceNameVoiceDataMap { get; set; }
        public Dictionary<string, BitmapImage> AvatarBitmapImageMap { get; set; }
        public bool NewProject { get; set; }
        public bool FetchSpeakerNotes { get; set; }
        public bool ProjectResetRequired { get; set; }
        public System.Action<ToastMessageLoggingStates, string> ToastMessage { get; set; }
        public MixPanelUserDetails MPEUserDetails { get; set; } = new MixPanelUserDetails();
        public bool EnterpriseWorkspace { get; internal set; }
        public bool IsFreeTrialOngoing { get; internal set; }
        public string TrailEndDate { get; internal set; }
        public bool PowerPointEnabled { get; internal set; }
        /// <summary>
        /// Static and filled by InitializeLogger, so it stays unset until that method has run.
        /// </summary>
        public static string LogPath { get; internal set; }

        public Globals()
        {

        }
        public static void InitializeLogger()
        {
            // The folder name is appended with no separator, so the app-data path is expected to
            // end in one.
            var log_filepath = WindowsUtility.GetLocalAppDataPath() + @"Logs";
            var log_outputTemplate = "[{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz}] [{PluginName}] [{Level:u3}] {Message}{NewLine}{Exception}";
            var logFileLifecycleHook = new CaptureFilePathHook();
            // The logger's own minimum is Verbose, and each sink then filters on its own: the file
            // takes Information and up, and the Application event log takes Debug and up. So a
            // Debug event reaches only the event log, while an Information event reaches both. The
            // file rolls daily, caps each file at 1024*1024*1024 = 1,073,741,824 bytes, and keeps
            // rolled files for one day.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("PluginName", "SoldevikPPT")  // << property appended to each log entry
                .MinimumLevel.Verbose()
                .WriteTo.File(log_filepath + "\\PPTPlugin.log",
                               fileSizeLimitBytes: 1024 * 1024 * 1024,
                               outputTemplate: log_outputTemplate,
                               restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Information,
                               rollingInterval: RollingInterval.Day,
                               hooks: logFileLifecycleHook,
                               retainedFileTimeLimit: TimeSpan.FromDays(1))
                .WriteTo.EventLog("Application", manageEventSource: false, outputTemplate: log_outputTemplate, restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Debug)
                .CreateLogger();
            Log.Information("Logger Initialized");

            // Read from the hook only after the logger is built and the first event has been
            // written.
            LogPath = logFileLifecycleHook.Path;
        }

        /// <summary>
        /// CallerMemberName fills in the caller's name at compile time, so calling this with no
        /// argument from a constructor logs ".ctor".
        /// </summary>
        public static void LOG_FUNCTION([CallerMemberName] string functionName = null)
        {   
            Log.Information(functionName);
        }

        //Backend Management

        public void InitializeTTSManager(SessionManager session)
        {
            _manager = new TTSManager(session);
        }

        public void InitializeSession()
        {
            _session = new SessionManager();
        }

        public void InitializeVoiceCache()
        {
            VoiceCache = new VoiceCache();
        }

        public void InitializeToastMessage(System.Action<ToastMessageLoggingStates, string> toastMessage)
        {
            ToastMessage = toastMessage;
        }

        public void InitializeTaskPaneControl()
        {
            TaskPaneControl = new TaskPaneControl();
        }
        public void InitializeNavigationService(Frame mainFrame, string currentPage)
        {
            NavigationService = new NavigationService(mainFrame, currentPage);
        }
    }
}
