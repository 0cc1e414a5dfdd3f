// Stand-in for Xilium.CefGlue.WindowsForms (CEF's WinForms control): a control that creates its
// browser when its handle is created, loads StartUrl, and closes the browser when disposed; see README.md.
using System;
using System.Windows.Forms;

namespace Xilium.CefGlue.WindowsForms
{
    public class CefWebBrowser : Control
    {
        public CefBrowserSettings BrowserSettings { get; set; }

        public string StartUrl { get; set; }

        public CefBrowser Browser { get; private set; }

        protected virtual CefWebClient CreateWebClient() => new CefWebClient(this);

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Browser = new CefBrowser(CreateWebClient());
            if (StartUrl != null)
                Browser.GetMainFrame().LoadUrl(StartUrl);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Browser?.Close();
                Browser = null;
                // A closed browser leaves nothing for the finalizer.
                GC.SuppressFinalize(this);
            }
            base.Dispose(disposing);
        }
    }

    public class CefWebClient : CefClient
    {
        public CefWebClient(CefWebBrowser core) { }
    }

    public class CefWebLifeSpanHandler : CefLifeSpanHandler
    {
        public CefWebLifeSpanHandler(CefWebBrowser core) { }
    }
}
