/*
 * Holds the id and refresh token pair, and a four-part version number that compares numerically,
 * part by part.
 */
namespace Soldevik
{
    public class Tokens
    {
        public string IdToken { get; set; }
        public string RefreshToken { get; set; }
    }

    class Version
    {
        private int Major { get; set; }
        private int Minor { get; set; }
        private int Build { get; set; }
        private int Revision { get; set; }

        /// <summary>
        /// Needs at least four dot-separated integer parts. Fewer parts throw
        /// IndexOutOfRangeException, a part that is not a number throws FormatException, and any
        /// parts past the fourth are ignored.
        /// </summary>
        public Version(string versionNumber)
        {
            string[] numbers = versionNumber.Split('.');
            Major = int.Parse(numbers[0]);
            Minor = int.Parse(numbers[1]);
            Build = int.Parse(numbers[2]);
            Revision = int.Parse(numbers[3]);
        }
        public int CompareTo(Version other)
        {
            if (other == null)
            {
                return 1;
            }
            //Major
            if (Major != other.Major)
                return Major.CompareTo(other.Major);
            //Minor
            if (Minor != other.Minor)
                return Minor.CompareTo(other.Minor);
            //Build
            if (Build != other.Build)
                return Build.CompareTo(other.Build);
            //Revision
            return Revision.CompareTo(other.Revision);
        }
    }
}
