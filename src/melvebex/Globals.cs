namespace melvebex
{
    /// <summary>
    /// The add-in's own holder, as VSTO generates it: the loaded add-in and the factory the host
    /// handed to it.
    /// </summary>
    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.Office.Tools.Factory Factory { get; set; }
    }
}
