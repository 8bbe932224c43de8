using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Soldevik
{
 
    /// <summary>
    /// Represents the properties of a sub-block, including paragraph type, text, and an optional property list for phrases.
    /// </summary>
    public class SubBlockProperties
    {
        /// <summary>
        /// A list of phrase properties within the sub-block. This may include text and tags associated with phrases.
        /// </summary>
        public List<PhraseProperty> PhrasePropertiesList { get; set; }

        /// <summary>
        /// The type of paragraph for the sub-block, such as text, heading, or other formatting types.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public ParaType ParaType { get; set; }

        /// <summary>
        /// The main text content of the sub-block.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The action to be performed on the sub-block, such as adding, modifying, or deleting its properties or content.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public Action Action { get; set; }
    }
}
