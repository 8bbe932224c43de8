/*
 * Lists pronunciation selections and edit actions; DEFAULT_PRONUNCIATION_SELECTED, being zero, is
 * the default value.
 */
namespace Soldevik
{
    public enum PronunciationStateEnum
    {
        DEFAULT_PRONUNCIATION_SELECTED,
        CUSTOM_PRONUNCIATION_SELECTED,
        SMART_PRONUNCIATION_SELECTED,
        CREATE_NEW_PRONUNCIATION,
        UPDATE_CUSTOM_PRONUNCIATION,
        UPDATE_SMART_PRONUNCIATION,
        Delete
    }
}
