/*
 * Carries a sub-block's text, paragraph type, audio links, render outcome, timing figures and
 * phrase list. SubBlockV2.Update copies every field onto a stored sub-block except Rtf and
 * SynthesisTimeInSeconds. ParaType and RenderStatus are read and written as enum names rather than
 * numbers through JsonStringEnumConverter.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Soldevik
{
    public class SubBlockRenderResponse
    {
        public string Text { get; set; }
        public string SubBlockId { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public ParaType ParaType { get; set; }
        public string AudioUrl { get; set; }
        public string DownloadUrl { get; set; }
        public double RenderLength { get; set; }
        public string RenderFailureReason { get; set; }
        public bool RenderExists { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RenderStatus RenderStatus { get; set; }
        public long RenderVersion { get; set; }
        public List<PhraseProperty> PhrasePropertiesList { get; set; }
        // Timer
        public double Rtf { get; set; }
        public long SynthesisTimeInSeconds { get; set; }
    }
}
