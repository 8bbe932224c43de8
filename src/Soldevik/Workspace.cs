/*
 * Holds a workspace's limits, two usage figures in seconds, and its total project count.
 */
namespace Soldevik
{
    public class Workspace
    {
        public Limits Limits { get; set; }
        public double AudioRenderSeconds { get; set; }
        public double AdditionalUsedSeconds { get; set; }
        public int TotalProjects { get; set; }

    }
}
