/*
 * Describes a project: its name and id, an ordered list of blocks, and its pronunciation entries.
 */
using System.Collections.Generic;

namespace Soldevik {
    public class ProjectV2 {
        public string ProjectName { get; set; }

        public string ProjectId { get; set; }

        public List<BlockV2> Blocks { get; set; }

        public List<Pronunciation> Pronunciations { get; set; }
    }
}
