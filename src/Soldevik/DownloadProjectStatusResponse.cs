using System.Text.Json.Serialization;

namespace Soldevik
{
    /// <summary>
    /// Status of an export task; DownloadUrl is set once it is COMPLETED.
    /// </summary>
    public class DownloadProjectStatusResponse
    {
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public GenericStatus exportStatus { get; set; }
        public string DownloadUrl { get; set; }
    }
}
