/*
 * Stores one sub-block's text, paragraph type, audio links, render state and phrase properties,
 * and can be refreshed in place from a SubBlockRenderResponse. Both enum properties use
 * JsonStringEnumConverter, so they serialize as names.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Soldevik
{
    public class SubBlockV2
    {
        public string Text { get; set; }
        public string SubBlockId { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public ParaType ParaType { get; set; }
        public string AudioUrl { get; set; }
        public string DownloadUrl { get; set; }
        public double RenderLength { get; set; }
        public string RenderFailureReason { get; set; }
        /// <summary>
        /// SubBlockRenderResponse has no matching field, so Update leaves this flag as it was.
        /// </summary>
        public bool NeedsRendering { get; set; }
        public bool RenderExists { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RenderStatus RenderStatus { get; set; }
        public long RenderVersion { get; set; }
        public List<PhraseProperty> PhrasePropertiesList { get; set; }

        /// <summary>
        /// Overwrites every other field with the response's values, including nulls. Afterwards
        /// both objects refer to the same phrase list, so later edits made through either one show
        /// up in both.
        /// </summary>
        public void Update(SubBlockRenderResponse subBlockRenderResponse)
        {
            this.Text = subBlockRenderResponse.Text;
            this.SubBlockId = subBlockRenderResponse.SubBlockId;
            this.ParaType = subBlockRenderResponse.ParaType;
            this.AudioUrl = subBlockRenderResponse.AudioUrl;
            this.DownloadUrl = subBlockRenderResponse.DownloadUrl;
            this.RenderLength = subBlockRenderResponse.RenderLength;
            this.RenderFailureReason = subBlockRenderResponse.RenderFailureReason;
            this.RenderExists = subBlockRenderResponse.RenderExists;
            this.RenderStatus = subBlockRenderResponse.RenderStatus;
            this.RenderVersion = subBlockRenderResponse.RenderVersion;
            this.PhrasePropertiesList = subBlockRenderResponse.PhrasePropertiesList;
        }
    }
}
