/*
 * Settings for one speech request: workspace, voice identity, language, gender, style, per-phrase
 * properties, and integer rate and pitch.
 */
using System.Collections.Generic;

namespace Soldevik
{
    public class TextToSpeech
    {
        public string WorkspaceId { get; set; }
        public string VoiceId { get; set; }
        public string Language { get; set; }
        public string Gender { get; set; }
        public string Style { get; set; }
        public List<PhraseProperty> PhraseProperties { get; set; }
        public string VoiceName { get; set; }
        public int Rate { get; set; }
        public int Pitch { get; set; }
    }
}
