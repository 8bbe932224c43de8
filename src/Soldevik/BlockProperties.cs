using System.Text.Json.Serialization;

namespace Soldevik
{
    /// <summary>
    /// Voice settings of a block as sent to the service; Action tells it to upsert or delete them.
    /// </summary>
    public class BlockProperties
    {
        public string VoiceId { get; set; }
        public int Pitch { get; set; }
        public int Rate { get; set; }
        public int Volume { get; set; }
        public string Style { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public Action Action { get; set; }
    }
}
