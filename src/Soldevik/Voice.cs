/*
 * Describes a voice by its id, name, language, accent, plan type, styles and profile details.
 * Alongside the empty constructor, a copy constructor builds a duplicate whose styles list is
 * separate from the source's.
 */
using System.Collections.Generic;

namespace Soldevik
{
    public class Voice
    {
        public string DecommissioningDate { get; set; }
        public string VoicePlanType { get; set; }
        public string VoiceId { get; set; }
        public string Language { get; set; }
        public string Accent { get; set; }
        public string VoiceName { get; set; }
        public List<string> VoiceStyles { get; set; }
        public string Description { get; set; }
        public string Avatar { get; set; }
        public string Gender { get; set; }
        public string AgeGroup { get; set; }
        public Voice() { }
        /// <summary>
        /// Copies every field from the given voice. Passing null throws a NullReferenceException on
        /// the first property read.
        /// </summary>
        public Voice(Voice voice)
        {
            DecommissioningDate = voice.DecommissioningDate;
            VoicePlanType = voice.VoicePlanType;
            VoiceId = voice.VoiceId;
            Language = voice.Language;
            Accent = voice.Accent;
            VoiceName = voice.VoiceName;
            // The copy gets its own styles list, so adding or removing a style on one voice leaves
            // the other unchanged. A null list stays null.
            VoiceStyles = voice.VoiceStyles != null ? new List<string>(voice.VoiceStyles) : null;
            Description = voice.Description;
            Avatar = voice.Avatar;
            Gender = voice.Gender;
            AgeGroup = voice.AgeGroup;
        }
    }
}
