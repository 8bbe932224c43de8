/*
 * A plain data holder pairing a message string with an error code.
 */
namespace Soldevik
{
    class AccessDeniedException
    {
        public string Message { get; set; }
        public string ErrorCode { get; set; }
    }
}
