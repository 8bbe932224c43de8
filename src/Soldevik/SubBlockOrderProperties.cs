/*
 * Pairs a block id with a list of sub-block ids, kept in list order.
 */
using System.Collections.Generic;

namespace Soldevik
{
    public class SubBlockOrderProperties
    {
        public string BlockId { get; set; }
        public List<string> SubBlockIds { get; set; }

    }
}
