/*
 * Fields shared by responses; JsonStringEnumConverter reads and writes ResponseCode as its enum
 * name text, not a number.
 */
namespace Soldevik
{
    using System.Text.Json.Serialization;

    public class CommonBaseResponse
    {        
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public ResponseCode ResponseCode { get; set; }
        public object Extra { get; set; }
        public string ActiveWorkspaceId { get; set; }
        public string ResponseMessage { get; set; }
    }
}
