/*
 * Maps a language key to a list of private suggested pronunciations.
 */
using System.Collections.Generic;

namespace Soldevik {
    public class PronunciationLibraryResponse {
        public Dictionary<string, List<Pronunciation>> PrivateSuggestionsByLanguage { get; set; }      
    }
}
