/*
 * Holds a phrase's text, its alternate, and pause and say-as flags.
 */
namespace Soldevik {
    public class PhraseProperty {
        public string Text { get; set; }

        public string Alt { get; set; }

        public bool IsPause { get; set; }

        public bool SayAs { get; set; }
    }
}
