/*
 * A plain result holder filled by HttpClient: HTTP status, text or byte body, the service's parsed
 * code, message and extra data, and the Date header.
 */
using System.Net;

namespace Soldevik
{
    public class HttpResponse
    {
        public HttpStatusCode StatusCode { get; set; }
        public ResponseCode ResponseCode { get; set; }
        public object Extra { get; set; }
        public string ResponseMessage { get; set; }
        public string Content { get; set; }
        public byte[] RawBytes { get; set; }
        public string DateTime { get; set; }

    }
}
