/*
 * Wraps a single Workspace object that holds limits and usage figures.
 */
namespace Soldevik
{
    public class WorkspaceStateResponse
    {
        public Workspace Workspace { get; set; }
    }
}
