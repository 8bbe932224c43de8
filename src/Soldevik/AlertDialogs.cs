/*
 * Shows a modal two-button message box owned by the host's active window, with a background window
 * displayed only while the box is open. It runs the yes callback when the dialog returns true and
 * the no callback otherwise.
 */
using melvebex.Dialogs;
using System;
using System.Windows.Interop;

namespace Soldevik
{
    internal static class AlertDialogs
    {
        public static void ShowMessageDialog(String title, String message, System.Action YesCallback = null, System.Action NoCallback = null, String confirmButtonText = "Yes", String cancelButtonText = "No")
        {
            Globals.LOG_FUNCTION();
            ShowDialog(title, message, YesCallback, NoCallback, confirmButtonText, cancelButtonText);
        }
        private static void ShowDialog(String title, String message, System.Action YesCallback, System.Action NoCallback, String confirmButtonText, String cancelButtonText)
        {
            Globals.LOG_FUNCTION();

            var messageBox = new MessageBox
            {
                DialogTitle = title,
                Message = message,
                ConfirmButtonText = confirmButtonText,
                CancelButtonText = cancelButtonText
            };

            var helper = new WindowInteropHelper(messageBox)
            {
                Owner = (IntPtr)melvebex.Globals.ThisAddIn.Application.ActiveWindow.HWND
            };

            var dialogBackGround = new DialogBackGround();

            // The background is shown before ShowDialog blocks and is closed as soon as the dialog
            // returns.
            dialogBackGround.Show();

            var result = messageBox.ShowDialog();

            dialogBackGround.Close();

            // ShowDialog returns bool?, so both false and null, such as closing without choosing,
            // run NoCallback.
            if (true == result)
            {
                YesCallback?.Invoke();
            }
            else
            {
                NoCallback?.Invoke();
            }
        }
    }
}
