/*
 * Refuses every file open or save dialog. The pending callback is cancelled and released, and
 * returning true tells CEF the request is handled, so no native dialog appears.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.KiwiCef
{
    public class KiwiCefDialogHandler : CefDialogHandler
    {
        protected override bool OnFileDialog(CefBrowser browser, CefFileDialogMode mode, string title, string defaultFilePath,
            string[] acceptFilters, int selectedAcceptFilter, CefFileDialogCallback callback)
        {
            if (callback != null)
            {
                callback.Cancel();
                callback.Dispose();
            }

            // Show no dialog: the callback is already cancelled
            return true;
        }
    }
}
