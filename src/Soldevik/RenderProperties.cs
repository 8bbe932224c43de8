/*
 * Pairs a render version number with a sub-block properties object and a block properties object.
 */
namespace Soldevik
{
    public class RenderProperties
    {
        public long RenderVersion { get; set; }
        public SubBlockProperties SubBlockProperties { get; set; }
        public BlockProperties BlockProperties { get; set; }
    }
}
