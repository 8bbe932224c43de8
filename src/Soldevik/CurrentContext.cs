/*
 * Keeps one Globals object per open PowerPoint presentation in a shared static dictionary, so
 * helpers can find the state of whichever presentation is active. Add must run before Get for that
 * presentation, and Dictionary.Add throws for a presentation already present.
 */
using Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Task = System.Threading.Tasks.Task;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace Soldevik
{
    internal static class CurrentContext
    {
        public static Dictionary<PowerPoint.Presentation, Globals> Context = new Dictionary<PowerPoint.Presentation, Globals>();

        public static void Add(PowerPoint.Presentation presentation, Globals globals)
        {
            Context.Add(presentation, globals);
        }

        public static void Remove(PowerPoint.Presentation presentation)
        {
            Context.Remove(presentation);
        }

        public static Globals Get()
        {
            return Get(melvebex.Globals.ThisAddIn.Application.ActivePresentation);
        }

        /// <summary>
        /// Lookup is by presentation object. On a miss, the second attempt below may still find it;
        /// otherwise, including when the dictionary is empty, an error is logged and null is
        /// returned.
        /// </summary>
        public static Globals Get(PowerPoint.Presentation presentation)
        {
            if (Context.ContainsKey(presentation))
            {
                return Context[presentation];
            }
            if (Context.Count > 0)
            {
                Globals globals = null;
                // Looks up the active presentation once more, read on the last window's UI
                // dispatcher.
                Context.Last().Value.Dispatcher.Invoke(() => { Context.TryGetValue(melvebex.Globals.ThisAddIn.Application.ActivePresentation, out globals); });
                if (globals != null)
                {
                    return globals;
                }
            }
            Log.Error("Globals not found for window");
            return null;
        }

    }
}
