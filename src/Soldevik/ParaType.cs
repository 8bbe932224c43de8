/*
 * Two content kinds, text or audio; TEXT, being zero, is the default.
 */
namespace Soldevik
{
    public enum ParaType
    {
        TEXT,
        AUDIO
    }
}
