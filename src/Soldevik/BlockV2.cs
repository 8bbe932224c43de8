/*
 * Settings for one block: ID, pitch, rate, style, volume and voice, plus its ordered list of
 * sub-blocks.
 */
using System.Collections.Generic;

namespace Soldevik
{
    public class BlockV2
    {
        public string BlockId { get; set; }

        public int Pitch { get; set; }

        public int Rate { get; set; }

        public string Style { get; set; }

        public int Volume { get; set; }

        public Voice Voice { get; set; }

        public List<SubBlockV2> SubBlocks { get; set; }

    }
}
