/*
 * Carries two version strings: the latest one and the minimum one required.
 */
namespace Soldevik
{
    class AppVersionDetails
    {
        public string LatestVersion { get; set; }
        public string MinVersionRequired { get; set; }
    }
}
