/*
 * Answers every JavaScript dialog automatically, so kiosk pages never wait on user input.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.KiwiCef
{
    public class KiwiCefJsDialogHandler : CefJSDialogHandler
    {
        protected override bool OnJSDialog(CefBrowser browser, string originUrl, CefJSDialogType dialogType,
            string message_text, string default_prompt_text, CefJSDialogCallback callback, out bool suppress_message)
        {
            suppress_message = false;

            // Confirm all dialogs
            callback.Continue(true, string.Empty); // Confirms dialogs: alert, confirm, etc. by clicking OK button

            // Returning true marks the dialog as handled. A prompt() receives an empty string,
            // because the callback was given string.Empty.
            return true;
        }

        protected override bool OnBeforeUnloadDialog(CefBrowser browser, string messageText, bool isReload,
            CefJSDialogCallback callback)
        {
            callback.Continue(true, string.Empty); // Confirms confirmation dialogs by clicking OK button.
            return true;
        }

        /// <summary>
        /// Closing and reset need no cleanup, since no dialog state is kept.
        /// </summary>
        protected override void OnDialogClosed(CefBrowser browser)
        {
        }

        protected override void OnResetDialogState(CefBrowser browser)
        {
        }
    }
}
