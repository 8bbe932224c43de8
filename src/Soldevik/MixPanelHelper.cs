using System.Collections.Generic;

namespace Soldevik
{
    /// <summary>
    /// Builds one analytics request per user action. Each method reads the current user from
    /// CurrentContext.Get() at call time, so UID, plan and workspace reflect whatever context is
    /// active when the event is built, not when it is sent.
    /// </summary>
    public class MixPanelHelper
    {
        /// <summary>
        /// Sent before the workspace changes, so it carries no plan fields; those are added only in
        /// the success event once the new context is in place.
        /// </summary>
        public MixPanelRequest CreateEventForChangeWorkspaceStart(string entryPoint)
        {
            // Every method dereferences MPEUserDetails without a check, so a null context or null
            // user details throws NullReferenceException instead of producing an event.
            Globals globalContext = CurrentContext.Get();
            // Dictionary collection initializers call Add, so adding a key twice in any of these
            // property lists throws ArgumentException at build time.
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Change Workspace Start",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Entry point", entryPoint}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForChangeWorkspaceSuccess(string entryPoint)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Change Workspace Success",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Entry point", entryPoint},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Only this event carries workspaceId; other events do not record the workspace.
        /// </summary>
        public MixPanelRequest CreateEventForFetchSpeakerNotes(string value, string entryPoint)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Fetch Speaker Notes Action",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Value", value},
                    {"Entry point", entryPoint},
                    {"workspaceId", globalContext.MPEUserDetails.WorkspaceID}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForAddBlock()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Add Block",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForVoiceSelectionStart()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Voice Selection Start",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Row and column are converted with ToString, so 0 becomes "0". Voice must be non-null
        /// because its fields are read directly.
        /// </summary>
        public MixPanelRequest CreateEventForVoiceSelectionSuccess(string level, Voice voice, string style, int row, int col)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Voice Selection Success",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Voice Age Group", voice.AgeGroup},
                    {"Voice Gender", voice.Gender},
                    {"Voice Grid Column", col.ToString()},
                    {"Voice Grid Row", row.ToString()},
                    {"Voice Language", voice.Language},
                    {"Voice Level", level},
                    {"Voice Name", voice.VoiceName},
                    {"style", style}
                }
            };
            return mixPanelRequest;
        }

        /// <summary>
        /// Same grid fields as the selection success event, but without level or style.
        /// </summary>
        public MixPanelRequest CreateEventForVoiceTry(Voice voice, string style, int row, int col)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Voice Try",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Voice Age Group", voice.AgeGroup},
                    {"Voice Gender", voice.Gender},
                    {"Voice Grid Column", col.ToString()},
                    {"Voice Grid Row", row.ToString()},
                    {"Voice Language", voice.Language},
                    {"Voice Name", voice.VoiceName}
                }
            };
            return mixPanelRequest;
        }

        public MixPanelRequest CreateEventForSpeedStart(Voice voice, string style)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Speed Start",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Voice Age Group", voice.AgeGroup},
                    {"Voice Gender", voice.Gender},
                    {"Voice Language", voice.Language},
                    {"Voice Name", voice.VoiceName},
                    {"style", style}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Value is passed through as a string and is not parsed or range-checked here.
        /// </summary>
        public MixPanelRequest CreateEventForSpeedSuccess(Voice voice, string style, string value) {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Speed Success",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Voice Age Group", voice.AgeGroup},
                    {"Voice Gender", voice.Gender},
                    {"Voice Language", voice.Language},
                    {"Voice Name", voice.VoiceName},
                    {"style", style},
                    {"Value", value}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForPitchChangeStart(Voice voice, string style)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Pitch Change Start",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Voice Age Group", voice.AgeGroup},
                    {"Voice Gender", voice.Gender},
                    {"Voice Language", voice.Language},
                    {"Voice Name", voice.VoiceName},
                    {"style", style}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForPitchChangeSuccess(Voice voice, string style, string value) {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Pitch Change Success",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Voice Age Group", voice.AgeGroup},
                    {"Voice Gender", voice.Gender},
                    {"Voice Language", voice.Language},
                    {"Voice Name", voice.VoiceName},
                    {"style", style},
                    {"Value", value}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForVoiceSearchClicked()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Voice Search Clicked",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForVoiceSearchStart()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Voice Search Start",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForVoiceSearchSuccess(string query)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Voice Search Success",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"query", query}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForStyleStart(string voiceName)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Style Start",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Voice Name", voiceName}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForStyleSuccess(string voiceName, string style)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Style Success",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Voice Name", voiceName},
                    {"style", style}
                }
            };
            return mixPanelRequest;
        }

        /// <summary>
        /// Shares the "Generate Audio" event name with the block variant; the two are told apart
        /// only by "Entry point" being "SUBBLOCK" or "BLOCK".
        /// </summary>
        public MixPanelRequest CreateEventForGenerateAudioSubBlock(TextToSpeech textToSpeech, SubBlockRenderResponse subBlockRenderResponse)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Generate Audio",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Voice Language", textToSpeech.Language},
                    {"Voice Gender", textToSpeech.Gender},
                    {"Voice Name", textToSpeech.VoiceName},
                    {"style", textToSpeech.Style},
                    {"Synthesis Time In Seconds", subBlockRenderResponse.SynthesisTimeInSeconds.ToString()},
                    {"RTF", subBlockRenderResponse.Rtf.ToString()},
                    {"Voice Model Version", globalContext.MPEUserDetails.VoiceGen},
                    {"Audio Length", subBlockRenderResponse.RenderLength.ToString()},
                    {"Voice ID", textToSpeech.VoiceId},
                    {"Entry point", "SUBBLOCK"},
                    {"Speed", textToSpeech.Rate.ToString()},
                    {"Pitch", textToSpeech.Pitch.ToString()},
                }
            };
            return mixPanelRequest;
        }

        /// <summary>
        /// Block-level event without render timing, length, speed or pitch, because no render
        /// response is passed in.
        /// </summary>
        public MixPanelRequest CreateEventForGenerateAudioBlock(TextToSpeech textToSpeech)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Generate Audio",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Voice Language", textToSpeech.Language},
                    {"Voice Gender", textToSpeech.Gender},
                    {"Voice Name", textToSpeech.VoiceName},
                    {"style", textToSpeech.Style},
                    {"Voice Model Version", globalContext.MPEUserDetails.VoiceGen},
                    {"Voice ID", textToSpeech.VoiceId},
                    {"Entry point", "BLOCK"}
                }
            };
            return mixPanelRequest;
        }

        public MixPanelRequest CreateEventForAddToSlide(TextToSpeech textToSpeech, string entryPoint)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Add to Slide",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Voice Language", textToSpeech.Language},
                    {"Voice Gender", textToSpeech.Gender},
                    {"Voice Name", textToSpeech.VoiceName},
                    {"style", textToSpeech.Style},
                    {"Entry point", entryPoint}
                }
            };
            return mixPanelRequest;
        }

        public MixPanelRequest CreateEventForPauseStart()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Pause Start",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForPauseSuccess(string duration) {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Pause Success",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Duration", duration}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForPronunciationStart()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Pronunciation Start",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForPronunciationPreview(string type)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Pronunciation Preview",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Type", type},
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Entry point is fixed to "Pronunciation Dialog" rather than taken from the caller.
        /// </summary>
        public MixPanelRequest CreateEventForPronunciationSuccess(string pronunciationLevel, string action, string type)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Pronunciation Success",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Pronunciation Level", pronunciationLevel},
                    {"Entry point", "Pronunciation Dialog"},
                    {"Action", action},
                    {"Type", type}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForCustomPronunciationStart(string entryPoint)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Custom Pronunciation Start",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Entry point", entryPoint}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForCustomPronunciationPreview(string type)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Custom Pronunciation Preview",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Type", type},
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForCustomPronunciationSuccess(string type)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Custom Pronunciation Success",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Type", type}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Booleans become "True" or "False" through bool.ToString.
        /// </summary>
        public MixPanelRequest CreateEventForApplySettingsToAllBlocks(bool voice, bool style, bool speed, bool pitch)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Apply Settings to All Blocks",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType},
                    {"Copy Voice", voice.ToString()},
                    {"Copy Style", style.ToString()},
                    {"Copy Speed", speed.ToString()},
                    {"Copy Pitch", pitch.ToString()}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForExportSRT()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Export SRT",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForResetProject()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = "Reset Project",
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {"source", "Powerpoint"},
                    {"medium", "Addon"},
                    {"Plan", globalContext.MPEUserDetails.Plan},
                    {"Plan Type", globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
    }
    /// <summary>
    /// Payload for one analytics event: the event name, the user id, and string-only properties.
    /// </summary>
    public class MixPanelRequest
    {
        public string EventName { get; set; }

        public string Uid { get; set; }

        public Dictionary<string, string> Props { get; set; }
    }

    /// <summary>
    /// Per-user fields copied into every event; a null field is sent as a null property value.
    /// </summary>
    public class MixPanelUserDetails
    {
        public string UID { get; set; }
        public string WorkspaceID { get; set; }
        public string Plan { get; set; }
        public string PlanType { get; set; }
        public string VoiceGen { get; set; }
    }
}
