/*
 * Holds one word with its tags string and three boolean flags: checked, say-as and project-level
 * pronunciation.
 */
namespace Soldevik
{
    //WordItem class
    public class WordItem
    {
        public string Word { get; set; }
        public string Tags { get; set; }
        public bool IsChecked { get; set; }

        public bool SayAs { get; set; }

        public bool ProjectLevelPronunciation { get; set; }
    }
}
