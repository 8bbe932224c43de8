/*
 * Groups a list of voices under one language and accent, together with a flag name.
 */
using System.Collections.Generic;

namespace Soldevik
{
    public class VoiceGroup
    {
        public string Language { get; set; }
        public string Accent { get; set; }
        public string FlagName { get; set; }
        public List<Voice> Voices { get; set; }
    }
}
