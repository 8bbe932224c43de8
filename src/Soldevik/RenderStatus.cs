/*
 * Holds three enums; each one's zero default is its first member: IDLE for both status enums and
 * UPSERT for Action.
 */
namespace Soldevik
{
    public enum RenderStatus
    {
        IDLE,
        QUEUED,
        PROCESSING,
        DONE,
        FAILED,
        UPLOADING,
        DOES_NOT_EXIST
    }

    /// <summary>
    /// Unlike RenderStatus, it has no UPLOADING step but adds CANCELLED.
    /// </summary>
    public enum GenericStatus
    {
        IDLE,
        QUEUED,
        RUNNING,
        COMPLETED,
        FAILED,
        CANCELLED,
        DOES_NOT_EXIST
    }

    /// <summary>
    /// Inside namespace Soldevik this name hides System.Action.
    /// </summary>
    public enum Action
    {
        UPSERT,
        DELETE
    };
}
