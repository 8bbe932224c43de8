/*
 * Handles the PowerPoint ribbon's buttons: launch shows the custom task pane belonging to the
 * active window and fills it with a WPF control on first use, while help passes a configured link
 * to Process.Start. Launch proceeds only when at least one presentation is open; otherwise a
 * warning is logged.
 */
using Soldevik;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Serilog;
using System;
using System.Diagnostics;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace melvebex
{
    public partial class SoldevikRibbon
    {
        private void SoldevikRibbon_Load(object sender, RibbonUIEventArgs e)
        {
        }

        private void ButtonLaunchSoldevik_Click(object sender, RibbonControlEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION("ButtonLaunchSoldevik_Click");
            if (Globals.ThisAddIn.Application.Presentations.Count > 0)
            {
                OpenTaskPane();

            }
            else
            {
                Log.Warning("No presentation is open");
            }
        }
        private void OpenTaskPane()
        {
            Soldevik.Globals.LOG_FUNCTION("OpenTaskPane");
            CustomTaskPane taskPane = null;
            PowerPoint.DocumentWindow currentWindow = Globals.ThisAddIn.Application.ActiveWindow;

            // Scans panes from last to first and stops at the first StudioProjectTaskPane whose
            // Window is the active window; with three panes, indices 2, 1 and 0 are checked in
            // turn.
            for (int i = Globals.ThisAddIn.CustomTaskPanes.Count; i > 0; i--)
            {
                var currentTaskPane = Globals.ThisAddIn.CustomTaskPanes[i - 1];
                var userTaskPane = currentTaskPane.Control as StudioProjectTaskPane;

                if (userTaskPane != null && userTaskPane.Window == currentWindow)
                {
                    // Adds the WPF control only when the host is empty, so repeated clicks reuse
                    // the existing control instead of stacking another.
                    if (userTaskPane.WpfElementHost.HostContainer.Children.Count == 0)
                    {
                        TaskPaneWpfControl taskPanecontrol = new TaskPaneWpfControl();
                        userTaskPane.WpfElementHost.HostContainer.Children.Add(taskPanecontrol);
                    }
                    taskPane = currentTaskPane;
                    Log.Information(String.Concat("Task pane found for current window: ", taskPane.Title));
                    break;
                }


            }

            // No matching pane means nothing is shown and only an error is logged.
            if (taskPane == null)
            {
                Log.Error("Task pane not found for current window");
                return;
            }
            taskPane.Visible = true;
        }
        private void ButtonHelp_Click(object sender, RibbonControlEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION("ButtonHelp_Click");
            Process.Start(Soldevik.ClientConfig.LINK_VOICE_OVER_PPT);
        }
    }
}
