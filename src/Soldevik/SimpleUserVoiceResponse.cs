/*
 * Holds only a list of voice groups, each with its own voices.
 */
using System.Collections.Generic;

namespace Soldevik
{
    public class SimpleUserVoiceResponse
    {
        public List<VoiceGroup> VoiceGroups { get; set; }
    }
}
