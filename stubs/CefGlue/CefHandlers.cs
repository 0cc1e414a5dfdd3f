// Stand-in for Xilium.CefGlue's client and handler types (CEF): only the members that the project
// overrides. The stand-in calls the life-span handler at close and the JS dialog handler for a page's
// alert, confirm and prompt; the other lock-down handlers answer user actions that it has no page
// for; see README.md.
using System.IO;

namespace Xilium.CefGlue
{
    public abstract class CefClient
    {
        protected virtual CefDownloadHandler GetDownloadHandler() => null;

        protected internal virtual CefJSDialogHandler GetJSDialogHandler() => null;

        protected virtual CefRequestHandler GetRequestHandler() => null;

        protected virtual CefFocusHandler GetFocusHandler() => null;

        protected virtual CefContextMenuHandler GetContextMenuHandler() => null;

        protected virtual CefDialogHandler GetDialogHandler() => null;

        protected internal virtual CefLifeSpanHandler GetLifeSpanHandler() => null;

        protected internal virtual bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message) => false;

        protected virtual void Dispose(bool disposing) { }

        internal void Release() => Dispose(true);
    }

    public abstract class CefLifeSpanHandler
    {
        protected internal virtual void OnBeforeClose(CefBrowser browser) { }

        protected virtual bool OnBeforePopup(CefBrowser browser, CefFrame frame, string targetUrl, string targetFrameName, CefWindowOpenDisposition targetDisposition, bool userGesture, CefPopupFeatures popupFeatures, CefWindowInfo windowInfo, ref CefClient client, CefBrowserSettings settings, ref bool noJavascriptAccess) => false;
    }

    public enum CefWindowOpenDisposition
    {
        Unknown,
        NewPopup
    }

    public sealed class CefPopupFeatures { }

    public abstract class CefDisplayHandler { }

    public abstract class CefRequestHandler { }

    public abstract class CefFocusHandler
    {
        protected virtual void OnGotFocus(CefBrowser browser) { }
    }

    public abstract class CefCookieVisitor
    {
        protected abstract bool Visit(CefCookie cookie, int count, int total, out bool delete);
    }

    public sealed class CefCookie { }

    public abstract class CefContextMenuHandler
    {
        protected abstract void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model);
    }

    public sealed class CefContextMenuParams { }

    public sealed class CefMenuModel
    {
        /// <summary>
        /// Does nothing here, where CEF removes every item, so that a cleared context menu is not
        /// shown.
        /// </summary>
        public void Clear() { }

        public void Dispose() { }
    }

    public abstract class CefDialogHandler
    {
        protected abstract bool OnFileDialog(CefBrowser browser, CefFileDialogMode mode, string title, string defaultFilePath, string[] acceptFilters, int selectedAcceptFilter, CefFileDialogCallback callback);
    }

    public enum CefFileDialogMode
    {
        Open,
        Save
    }

    public sealed class CefFileDialogCallback
    {
        /// <summary>
        /// Does nothing here, where CEF cancels the file dialog.
        /// </summary>
        public void Cancel() { }

        public void Dispose() { }
    }

    public abstract class CefDownloadHandler
    {
        protected abstract void OnBeforeDownload(CefBrowser browser, CefDownloadItem downloadItem, string suggestedName, CefBeforeDownloadCallback callback);

        protected abstract void OnDownloadUpdated(CefBrowser browser, CefDownloadItem downloadItem, CefDownloadItemCallback callback);
    }

    public sealed class CefDownloadItem { }

    public sealed class CefBeforeDownloadCallback
    {
        public void Dispose() { }
    }

    public sealed class CefDownloadItemCallback
    {
        /// <summary>
        /// Does nothing here, where CEF cancels the download.
        /// </summary>
        public void Cancel() { }

        public void Dispose() { }
    }

    public abstract class CefJSDialogHandler
    {
        protected internal abstract bool OnJSDialog(CefBrowser browser, string originUrl, CefJSDialogType dialogType, string message_text, string default_prompt_text, CefJSDialogCallback callback, out bool suppress_message);

        protected abstract bool OnBeforeUnloadDialog(CefBrowser browser, string messageText, bool isReload, CefJSDialogCallback callback);

        protected abstract void OnDialogClosed(CefBrowser browser);

        protected abstract void OnResetDialogState(CefBrowser browser);
    }

    public enum CefJSDialogType
    {
        Alert,
        Confirm,
        Prompt
    }

    /// <summary>Keeps what the handler answered, for the page that waits on the dialog.</summary>
    public sealed class CefJSDialogCallback
    {
        internal bool Success { get; private set; }

        internal string UserInput { get; private set; }

        public void Continue(bool success, string userInput)
        {
            Success = success;
            UserInput = userInput;
        }
    }

    public abstract class CefUrlRequestClient
    {
        protected abstract void OnRequestComplete(CefUrlRequest request);

        protected abstract void OnUploadProgress(CefUrlRequest request, long current, long total);

        protected abstract void OnDownloadProgress(CefUrlRequest request, long current, long total);

        protected abstract void OnDownloadData(CefUrlRequest request, Stream data);
    }

    public sealed class CefUrlRequest { }
}
