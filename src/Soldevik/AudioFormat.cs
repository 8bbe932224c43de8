/*
 * Lists audio formats; UNKNOWN, being zero, is the unset default value.
 */
namespace Soldevik
{
    public enum AudioFormat
    {
        UNKNOWN,
        MP3,
        WAV
    }
}
