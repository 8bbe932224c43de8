/*
 * Render result holding two second totals and per-sub-block results in a dictionary keyed by
 * string.
 */
namespace Soldevik
{
    using System.Collections.Generic;

    public class GroupedSubBlockRenderResponse
    {
        public double UserAudioRenderSeconds { get; set; }

        public double UserAdditionalUsedSeconds { get; set; }

        public Dictionary<string, SubBlockRenderResponse> SubBlocks { get; set; }
    }
}
