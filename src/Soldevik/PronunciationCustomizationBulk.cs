/*
 * Groups pronunciation entries into two lists: project-level ones and paragraph-level ones.
 */
using System.Collections.Generic;

namespace Soldevik {
    public class PronunciationCustomizationBulk {
        public List<Pronunciation> ProjectPronunciations { get; set; }

        public List<Pronunciation> ParaPronunciations { get; set; }
    }
}
