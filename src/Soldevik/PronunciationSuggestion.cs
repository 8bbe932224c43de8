using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Soldevik
{
    /// <summary>
    /// Represents a pronunciation suggestion response, containing various types of suggestions.
    /// </summary>
    public class PronunciationSuggestion
    {
        /// <summary>
        /// Indicates the response status (e.g., success, failure) as an enum value.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public ResponseCode ResponseCode { get; set; }

        /// <summary>
        /// Its contents are not read anywhere in this code.
        /// </summary>
        public string Extra { get; set; }
        /// <summary>
        /// A list of suggestions from the standard dictionary.
        /// </summary>
        public List<Suggestion> Dictionary { get; set; }

        /// <summary>
        /// A list of suggestions from the user's personal pronunciation list.
        /// </summary>
        public List<Suggestion> PersonalList { get; set; }

        /// <summary>
        /// A list of suggestions from the shared pronunciation list.
        /// </summary>
        public List<Suggestion> SharedList { get; set; }

        /// <summary>
        /// A list of numeric-related pronunciation suggestions.
        /// </summary>
        public List<Suggestion> Numerics { get; set; }

        /// <summary>
        /// A list of abbreviation-related pronunciation suggestions.
        /// </summary>
        public List<Suggestion> Abbreviations { get; set; }

        /// <summary>
        /// A list of interjection-related pronunciation suggestions.
        /// </summary>
        public List<Suggestion> Interjections { get; set; }

        /// <summary>
        /// A list of other pronunciation suggestions not covered by the categories above.
        /// </summary>
        public List<Suggestion> Others { get; set; }
    }
}
