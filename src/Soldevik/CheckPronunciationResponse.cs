/*
 * Adds a single URL string to the common response fields.
 */
namespace Soldevik
{
    public class CheckPronunciationResponse : CommonBaseResponse
    {
        public string Url { get; set; }
    }
}
