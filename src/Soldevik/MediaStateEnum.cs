/*
 * Four media states; NOT_RENDERED, being zero, is the default value.
 */
namespace Soldevik
{
    public enum MediaStateEnum
    {
        NOT_RENDERED,
        RENDERED,
        RENDERING,
        PLAYING
    }
}
