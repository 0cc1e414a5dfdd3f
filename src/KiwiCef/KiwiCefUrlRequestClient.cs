/*
 * Receives URL request notifications and ignores all of them. Completion, upload and download
 * progress, and downloaded data are accepted without action, so any response body is discarded.
 */
using System.IO;
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.KiwiCef
{
    public class KiwiCefUrlRequestClient : CefUrlRequestClient
    {
        protected override void OnRequestComplete(CefUrlRequest request)
        {
        }

        protected override void OnUploadProgress(CefUrlRequest request, long current, long total)
        {
        }

        protected override void OnDownloadProgress(CefUrlRequest request, long current, long total)
        {
        }

        protected override void OnDownloadData(CefUrlRequest request, Stream data)
        {
        }
    }
}
