/*
 * Builds event request objects. Each public method of MixPanelHelper reads the shared user details
 * from CurrentContext.Get() and returns a new MixPanelRequest holding a fixed event name constant,
 * the user's UID and a fresh string-to-string property map. Every map starts with the same source
 * and medium pairs from StringConstants. All events except the change-workspace start event also
 * add plan and plan type. The remaining keys come from the method's arguments, a Voice or
 * TextToSpeech object, or a render response. The methods only build and return requests and keep
 * no state between calls, so call order does not matter, but the global context must already hold
 * user details.
 */
using System.Collections.Generic;

namespace Soldevik
{
    /// <summary>
    /// Has no fields, so one instance can be shared or a new one created per call. Each method
    /// reads the context again, so a request captures the user detail strings present when it is
    /// built; later changes to the context do not alter maps that were already returned.
    /// </summary>
    public class MixPanelHelper
    {
        /// <summary>
        /// The only event without plan and plan type: it records source, medium and the caller's
        /// entry point. entryPoint is stored as given, even when null, because Dictionary accepts
        /// null values.
        /// </summary>
        public MixPanelRequest CreateEventForChangeWorkspaceStart(string entryPoint)
        {
            // If CurrentContext.Get() returns null, or its MPEUserDetails is null, reading UID
            // below throws NullReferenceException before any request exists.
            Globals globalContext = CurrentContext.Get();
            // The collection initializer calls Add for each pair, so two StringConstants keys with
            // equal values would throw ArgumentException here instead of overwriting each other.
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_CHANGE_WORKSPACE_START,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_ENTRY_POINT, entryPoint}
                }
            };
            // Returned without being sent; what happens to the request is up to the caller.
            return mixPanelRequest;
        }
        /// <summary>
        /// Success counterpart of the start event: the same source, medium and entry point, plus
        /// plan and plan type read from the context at call time, so they describe whatever the
        /// context holds when this runs.
        /// </summary>
        public MixPanelRequest CreateEventForChangeWorkspaceSuccess(string entryPoint)
        {
            // The context is fetched again instead of reusing the start event's values, so a plan
            // that changed between the two calls is picked up here.
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_CHANGE_WORKSPACE_SUCCESS,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_ENTRY_POINT, entryPoint},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// The only event that carries WorkspaceID, taken from the context. value and entryPoint
        /// pass through unchanged, so their format is set by the caller.
        /// </summary>
        public MixPanelRequest CreateEventForFetchSpeakerNotes(string value, string entryPoint)
        {
            Globals globalContext = CurrentContext.Get();
            // value, entryPoint and WorkspaceID may each be null; the map then stores a null value
            // under that key instead of dropping the key.
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_FETCH_SPEAKER_NOTES,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_VALUE, value},
                    {StringConstants.MPE_ENTRY_POINT, entryPoint},
                    {StringConstants.MPE_WORKSPACEID, globalContext.MPEUserDetails.WorkspaceID}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Carries only the four common pairs: source, medium, plan and plan type. Voice selection
        /// start, voice search clicked and start, pause start, pronunciation start, export and
        /// reset build the same shape and differ only in event name.
        /// </summary>
        public MixPanelRequest CreateEventForAddBlock()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_ADD_BLOCK,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Opens the voice-selection flow with only the common pairs; the matching success call
        /// below adds the chosen voice's details.
        /// </summary>
        public MixPanelRequest CreateEventForVoiceSelectionStart()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_VOICE_SELECTION_START,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Records the chosen voice. Age group, gender, language and name come from the Voice
        /// object, level and style come from the arguments, and the grid position is stored as
        /// text. The parameters run row then col, but the map fills the column first: for row 2,
        /// col 5 the column key gets "5" and the row key gets "2". A null voice throws
        /// NullReferenceException while the map is built.
        /// </summary>
        public MixPanelRequest CreateEventForVoiceSelectionSuccess(string level, Voice voice, string style, int row, int col)
        {
            Globals globalContext = CurrentContext.Get();
            // If any argument read throws, the half-built dictionary and request are discarded
            // with the exception, so a caller never receives a partly filled request.
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_VOICE_SELECTION_SUCCESS,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_VOICE_AGE_GROUP, voice.AgeGroup},
                    {StringConstants.MPE_VOICE_GENDER, voice.Gender},
                    {StringConstants.MPE_VOICE_GRID_COLUMN, col.ToString()},
                    {StringConstants.MPE_VOICE_GRID_ROW, row.ToString()},
                    {StringConstants.MPE_VOICE_LANGUAGE, voice.Language},
                    {StringConstants.MPE_VOICE_LEVEL, level},
                    {StringConstants.MPE_VOICE_NAME, voice.VoiceName},
                    {StringConstants.MPE_STYLE, style}
                }
            };
            return mixPanelRequest;
        }

        /// <summary>
        /// Same voice and grid pairs as the selection success event, without the level and style
        /// keys.
        /// </summary>
        public MixPanelRequest CreateEventForVoiceTry(Voice voice, string style, int row, int col)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_VOICE_TRY,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_VOICE_AGE_GROUP, voice.AgeGroup},
                    {StringConstants.MPE_VOICE_GENDER, voice.Gender},
                    {StringConstants.MPE_VOICE_GRID_COLUMN, col.ToString()},
                    {StringConstants.MPE_VOICE_GRID_ROW, row.ToString()},
                    {StringConstants.MPE_VOICE_LANGUAGE, voice.Language},
                    {StringConstants.MPE_VOICE_NAME, voice.VoiceName}
                }
            };
            return mixPanelRequest;
        }

        /// <summary>
        /// Speed start and pitch-change start build identical maps (the common pairs, four Voice
        /// fields and the style argument) and differ only in event name. No grid position is
        /// recorded.
        /// </summary>
        public MixPanelRequest CreateEventForSpeedStart(Voice voice, string style)
        {
            Globals globalContext = CurrentContext.Get();
            // A null style is stored as a null value. Only a null key would make Add throw, and
            // every key here comes from StringConstants.
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_SPEED_START,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_VOICE_AGE_GROUP, voice.AgeGroup},
                    {StringConstants.MPE_VOICE_GENDER, voice.Gender},
                    {StringConstants.MPE_VOICE_LANGUAGE, voice.Language},
                    {StringConstants.MPE_VOICE_NAME, voice.VoiceName},
                    {StringConstants.MPE_STYLE, style}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Adds the value argument to the speed start keys. value is already a string, so any
        /// formatting of the chosen speed happens in the caller.
        /// </summary>
        public MixPanelRequest CreateEventForSpeedSuccess(Voice voice, string style, string value) {
            Globals globalContext = CurrentContext.Get();
            // Built from its own context read. Nothing ties this request to the earlier start
            // request except the Uid and the related event names.
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_SPEED_SUCCESS,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_VOICE_AGE_GROUP, voice.AgeGroup},
                    {StringConstants.MPE_VOICE_GENDER, voice.Gender},
                    {StringConstants.MPE_VOICE_LANGUAGE, voice.Language},
                    {StringConstants.MPE_VOICE_NAME, voice.VoiceName},
                    {StringConstants.MPE_STYLE, style},
                    {StringConstants.MPE_VALUE, value}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Same key set as the speed start event, under the pitch-change event name.
        /// </summary>
        public MixPanelRequest CreateEventForPitchChangeStart(Voice voice, string style)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_PITCH_CHANGE_START,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_VOICE_AGE_GROUP, voice.AgeGroup},
                    {StringConstants.MPE_VOICE_GENDER, voice.Gender},
                    {StringConstants.MPE_VOICE_LANGUAGE, voice.Language},
                    {StringConstants.MPE_VOICE_NAME, voice.VoiceName},
                    {StringConstants.MPE_STYLE, style}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Mirrors speed success. value goes under the same value key that the speed and
        /// speaker-notes events use, so only the event name tells them apart.
        /// </summary>
        public MixPanelRequest CreateEventForPitchChangeSuccess(Voice voice, string style, string value) {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_PITCH_CHANGE_SUCCESS,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_VOICE_AGE_GROUP, voice.AgeGroup},
                    {StringConstants.MPE_VOICE_GENDER, voice.Gender},
                    {StringConstants.MPE_VOICE_LANGUAGE, voice.Language},
                    {StringConstants.MPE_VOICE_NAME, voice.VoiceName},
                    {StringConstants.MPE_STYLE, style},
                    {StringConstants.MPE_VALUE, value}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Voice search clicked, start and success all carry the common pairs; only success adds
        /// the query text.
        /// </summary>
        public MixPanelRequest CreateEventForVoiceSearchClicked()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_VOICE_SEARCH_CLICKED,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Shares its key set with the clicked event above; only the event name differs.
        /// </summary>
        public MixPanelRequest CreateEventForVoiceSearchStart()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_VOICE_SEARCH_START,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// query is recorded verbatim, including an empty string; this method does no trimming and
        /// applies no length limit.
        /// </summary>
        public MixPanelRequest CreateEventForVoiceSearchSuccess(string query)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_VOICE_SEARCH_SUCCESS,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_QUERY, query}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Unlike the other voice events, this takes a bare voice name string instead of a Voice
        /// object, so no age group, gender or language is recorded.
        /// </summary>
        public MixPanelRequest CreateEventForStyleStart(string voiceName)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_STYLE_START,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_VOICE_NAME, voiceName}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Extends the style start keys with the chosen style.
        /// </summary>
        public MixPanelRequest CreateEventForStyleSuccess(string voiceName, string style)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_STYLE_SUCCESS,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_VOICE_NAME, voiceName},
                    {StringConstants.MPE_STYLE, style}
                }
            };
            return mixPanelRequest;
        }

        /// <summary>
        /// Sub-block audio generation. It shares its event name with the block version below and is
        /// distinguished by the sub-block entry-point constant. Voice settings come from
        /// textToSpeech, the model version comes from the context's VoiceGen, and synthesis time,
        /// Rtf and render length come from the render response, each turned into text with
        /// ToString. Speed and pitch come from Rate and Pitch. A null textToSpeech or
        /// subBlockRenderResponse throws NullReferenceException.
        /// </summary>
        public MixPanelRequest CreateEventForGenerateAudioSubBlock(TextToSpeech textToSpeech, SubBlockRenderResponse subBlockRenderResponse)
        {
            // VoiceGen is read from the context, not from textToSpeech, so the model version is
            // whatever the context holds at call time.
            Globals globalContext = CurrentContext.Get();
            // Entries are added in the listed order, but Dictionary does not promise to enumerate
            // them in that order, so consumers should look values up by key.
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_GENERATE_AUDIO,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_VOICE_LANGUAGE, textToSpeech.Language},
                    {StringConstants.MPE_VOICE_GENDER, textToSpeech.Gender},
                    {StringConstants.MPE_VOICE_NAME, textToSpeech.VoiceName},
                    {StringConstants.MPE_STYLE, textToSpeech.Style},
                    {StringConstants.MPE_SYNTHESIS_TIME_IN_SECONDS, subBlockRenderResponse.SynthesisTimeInSeconds.ToString()},
                    {StringConstants.MPE_RTF, subBlockRenderResponse.Rtf.ToString()},
                    {StringConstants.MPE_VOICE_MODEL_VERSION, globalContext.MPEUserDetails.VoiceGen},
                    {StringConstants.MPE_AUDIO_LENGTH, subBlockRenderResponse.RenderLength.ToString()},
                    {StringConstants.MPE_VOICE_ID, textToSpeech.VoiceId},
                    {StringConstants.MPE_ENTRY_POINT, StringConstants.MPE_ENTRY_POINT_SUBBLOCK},
                    {StringConstants.MPE_SPEED, textToSpeech.Rate.ToString()},
                    {StringConstants.MPE_PITCH, textToSpeech.Pitch.ToString()},
                }
            };
            return mixPanelRequest;
        }

        /// <summary>
        /// Block-level audio generation: the same voice fields, model version and voice id as the
        /// sub-block event, but no timing, length, speed or pitch, and the block entry-point
        /// constant.
        /// </summary>
        public MixPanelRequest CreateEventForGenerateAudioBlock(TextToSpeech textToSpeech)
        {
            Globals globalContext = CurrentContext.Get();
            // Style and VoiceId come straight from the textToSpeech argument, so they describe the
            // settings passed in, not anything stored in the context.
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_GENERATE_AUDIO,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_VOICE_LANGUAGE, textToSpeech.Language},
                    {StringConstants.MPE_VOICE_GENDER, textToSpeech.Gender},
                    {StringConstants.MPE_VOICE_NAME, textToSpeech.VoiceName},
                    {StringConstants.MPE_STYLE, textToSpeech.Style},
                    {StringConstants.MPE_VOICE_MODEL_VERSION, globalContext.MPEUserDetails.VoiceGen},
                    {StringConstants.MPE_VOICE_ID, textToSpeech.VoiceId},
                    {StringConstants.MPE_ENTRY_POINT, StringConstants.MPE_ENTRY_POINT_BLOCK}
                }
            };
            return mixPanelRequest;
        }

        /// <summary>
        /// Records the voice language, gender, name and style of the audio being added, plus the
        /// caller's entry point. Voice id and model version are not included.
        /// </summary>
        public MixPanelRequest CreateEventForAddToSlide(TextToSpeech textToSpeech, string entryPoint)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_ADD_TO_SLIDE,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_VOICE_LANGUAGE, textToSpeech.Language},
                    {StringConstants.MPE_VOICE_GENDER, textToSpeech.Gender},
                    {StringConstants.MPE_VOICE_NAME, textToSpeech.VoiceName},
                    {StringConstants.MPE_STYLE, textToSpeech.Style},
                    {StringConstants.MPE_ENTRY_POINT, entryPoint}
                }
            };
            return mixPanelRequest;
        }

        /// <summary>
        /// Pause start carries only the common pairs; the success call below adds the duration.
        /// </summary>
        public MixPanelRequest CreateEventForPauseStart()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_PAUSE_START,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// duration arrives as a string and is stored unchanged, so its units and formatting are
        /// set by the caller.
        /// </summary>
        public MixPanelRequest CreateEventForPauseSuccess(string duration) {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_PAUSE_SUCCESS,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_DURATION, duration}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Pronunciation start carries only the common pairs.
        /// </summary>
        public MixPanelRequest CreateEventForPronunciationStart()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_PRONUNCIATION_START,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Beyond the common pairs, preview records only the type argument. The
        /// custom-pronunciation preview builds the same map under its own event name.
        /// </summary>
        public MixPanelRequest CreateEventForPronunciationPreview(string type)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_PRONUNCIATION_PREVIEW,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_TYPE, type},
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// The entry point is fixed to the pronunciation-dialog constant, while
        /// custom-pronunciation start takes its entry point from the caller. Level, action and type
        /// are free strings passed through unchanged.
        /// </summary>
        public MixPanelRequest CreateEventForPronunciationSuccess(string pronunciationLevel, string action, string type)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_PRONUNCIATION_SUCCESS,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_PRONUNCIATION_LEVEL, pronunciationLevel},
                    {StringConstants.MPE_ENTRY_POINT, StringConstants.MPE_ENTRY_POINT_PRONUNCIATION_DIALOG},
                    {StringConstants.MPE_ACTION, action},
                    {StringConstants.MPE_TYPE, type}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Custom pronunciation start takes its entry point from the caller instead of a fixed
        /// constant.
        /// </summary>
        public MixPanelRequest CreateEventForCustomPronunciationStart(string entryPoint)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_CUSTOM_PRONUNCIATION_START,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_ENTRY_POINT, entryPoint}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForCustomPronunciationPreview(string type)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_CUSTOM_PRONUNCIATION_PREVIEW,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_TYPE, type},
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Records only type beyond the common pairs. Unlike the plain pronunciation success event,
        /// it has no level, action or entry point.
        /// </summary>
        public MixPanelRequest CreateEventForCustomPronunciationSuccess(string type)
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_CUSTOM_PRONUNCIATION_SUCCESS,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_TYPE, type}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Each flag is converted with bool.ToString(), which yields "True" or "False" with a
        /// capital letter. For voice true, style false, speed false, pitch true, the four copy keys
        /// hold "True", "False", "False", "True".
        /// </summary>
        public MixPanelRequest CreateEventForApplySettingsToAllBlocks(bool voice, bool style, bool speed, bool pitch)
        {
            // The flags are independent; all four false still produces an event with all four copy
            // keys present, each set to "False".
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_APPLY_SETTINGS_TO_ALL_BLOCKS,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType},
                    {StringConstants.MPE_COPY_VOICE, voice.ToString()},
                    {StringConstants.MPE_COPY_STYLE, style.ToString()},
                    {StringConstants.MPE_COPY_SPEED, speed.ToString()},
                    {StringConstants.MPE_COPY_PITCH, pitch.ToString()}
                }
            };
            return mixPanelRequest;
        }
        /// <summary>
        /// Export and reset both carry only the common pairs and differ only in event name.
        /// </summary>
        public MixPanelRequest CreateEventForExportSRT()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_EXPORT_SRT,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
        public MixPanelRequest CreateEventForResetProject()
        {
            Globals globalContext = CurrentContext.Get();
            MixPanelRequest mixPanelRequest = new MixPanelRequest()
            {
                EventName = StringConstants.MPE_RESET_PROJECT,
                Uid = globalContext.MPEUserDetails.UID,
                Props = new Dictionary<string, string>{
                    {StringConstants.MPE_SOURCE, StringConstants.MPE_SOURCE_VALUE},
                    {StringConstants.MPE_MEDIUM, StringConstants.MPE_MEDIUM_VALUE},
                    {StringConstants.MPE_PLAN, globalContext.MPEUserDetails.Plan},
                    {StringConstants.MPE_PLAN_TYPE, globalContext.MPEUserDetails.PlanType}
                }
            };
            return mixPanelRequest;
        }
    }
    /// <summary>
    /// The shape every helper method returns: an event name, the user id copied from the context,
    /// and a property map. All three properties are settable, so a caller can add keys to Props
    /// after creation. Each request gets its own dictionary, so such changes stay in that one
    /// request.
    /// </summary>
    public class MixPanelRequest
    {
        /// <summary>
        /// Set from a StringConstants event constant; the two audio-generation methods share one
        /// name.
        /// </summary>
        public string EventName { get; set; }

        /// <summary>
        /// Copied from MixPanelUserDetails.UID at build time; it is null if that value was null.
        /// </summary>
        public string Uid { get; set; }

        /// <summary>
        /// Keys are StringConstants names and all values are strings; numbers and booleans are
        /// converted with ToString when the map is built.
        /// </summary>
        public Dictionary<string, string> Props { get; set; }
    }

    /// <summary>
    /// Per-user values that the helper reads from the global context. Every event reads UID, and
    /// all but the change-workspace start event read Plan and PlanType.
    /// </summary>
    public class MixPanelUserDetails
    {
        public string UID { get; set; }
        /// <summary>
        /// Read only by the speaker-notes event.
        /// </summary>
        public string WorkspaceID { get; set; }
        public string Plan { get; set; }
        public string PlanType { get; set; }
        /// <summary>
        /// Read only by the two audio-generation events, where it fills the voice model version
        /// key.
        /// </summary>
        public string VoiceGen { get; set; }
    }
}
