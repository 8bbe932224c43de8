/*
 * Wraps a single Workspace object, in the same shape as WorkspaceStateResponse.
 */
namespace Soldevik
{
    public class WorkspaceWrapperResponse
    {
        public Workspace Workspace { get; set; }
    }
}
