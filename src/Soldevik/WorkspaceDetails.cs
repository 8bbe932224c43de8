/*
 * Holds a workspace's id and display name, and its pricing plan code and plan display name.
 */
namespace Soldevik
{
    public class WorkspaceDetails
    {
        public string WorkspaceId { get; set; }
        public string DisplayName { get; set; }
        public string PricingPlan { get; set; }
        public string PricingPlanDisplayName { get; set; }
    }
}
