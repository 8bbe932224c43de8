/*
 * Plan limits: an unlimited flag plus caps on total audio seconds, additional seconds and
 * projects.
 */
namespace Soldevik
{
    public class Limits
    {
        public bool UnlimitedPlan { get; set; }
        public int MaxTotalAudioSeconds { get; set; }
        public int AdditionalSeconds { get; set; }
        public int MaxTotalProjects { get; set; }
    }
}
