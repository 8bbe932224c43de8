/*
 * Response carrying one ProjectV2 alongside fields inherited from CommonBaseResponse.
 */
namespace Soldevik {
    public class ProjectDetails : CommonBaseResponse {
        public ProjectV2 Project { get; set; }
    }
}
