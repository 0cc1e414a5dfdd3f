/*
 * Blocks downloads. The first notification releases its callback without asking CEF to continue,
 * and any progress update cancels the download item and releases the callback.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.KiwiCef
{
	public class KiwiCefDownloadHandler : CefDownloadHandler
    {
        #region CefDownloadHandler methods

        /// <summary>
        /// Continue is never called here, so no save path is given for the download.
        /// </summary>
        protected override void OnBeforeDownload(CefBrowser browser, CefDownloadItem downloadItem, string suggestedName,
            CefBeforeDownloadCallback callback)
        {
            // Actually we don't want to download anything
            if (callback != null) callback.Dispose();
        }

        protected override void OnDownloadUpdated(CefBrowser browser, CefDownloadItem downloadItem, CefDownloadItemCallback callback)
        {
            // Actually we don't want to download anything
            if (callback != null)
            {
                callback.Cancel();
                callback.Dispose();
            }
        }

		#endregion
	}
}
