/*
 * Repeats the Workspace fields (limits, usage seconds, project count) and adds an enabled flag, a
 * trial end time in milliseconds, a pricing plan code and display name, and two feature flags.
 */
namespace Soldevik
{
    public class WorkspaceWithoutMembersDetails
    {
        public Limits Limits { get; set; }
        public double AudioRenderSeconds { get; set; }
        public double AdditionalUsedSeconds { get; set; }
        public int TotalProjects { get; set; }
        public bool Enabled { get; set; }
        public long TrialEndingAtMillis { get; set; }
        public string PricingPlanDisplayName { get; set; }
        public string PricingPlan { get; set; }
        public bool Gen2ModelEnabled { get; set; }
        public bool NewPricingEnabled { get; set; }
    }
}
