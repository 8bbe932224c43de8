/*
 * A word and its alternate, with paragraph id, voice id and style, plus say-as and suggested
 * flags.
 */
namespace Soldevik {
    public class Pronunciation {
        public string Word { get; set; }

        public string Alternate { get; set; }

        public string ParagraphId { get; set; }

        public bool SayAs { get; set; }

        public bool Suggested { get; set; }

        public string VoiceId { get; set; }

        public string Style { get; set; }
    }
}
