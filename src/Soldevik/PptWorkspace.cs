/*
 * Wraps workspace details, without members, under a single Data property.
 */
namespace Soldevik {
    public class PptWorkspace {
        public WorkspaceWithoutMembersDetails Data { get; set; }
    }
}
