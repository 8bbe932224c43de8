/*
 * Holds an Alt string, an Ipa string, a list of tags and a voice id.
 */
using System.Collections.Generic;

namespace Soldevik
{
    public class Suggestion
    {
        public string Alt { get; set; }
        public string Ipa { get; set; }
        public List<string> Tags { get; set; }
        public string VoiceId { get; set; }
    }
}
