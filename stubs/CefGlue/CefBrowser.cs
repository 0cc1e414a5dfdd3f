// Stand-in for Xilium.CefGlue's browser, frame and process messages (CEF): one process, where a
// message is delivered on the calling thread and a load runs a page's inline scripts; see README.md.
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace Xilium.CefGlue
{
    public sealed class CefBrowser
    {
        private readonly CefFrame _mainFrame;
        private readonly CefBrowserHost _host = new CefBrowserHost();

        internal CefBrowser(CefClient client)
        {
            Client = client;
            _mainFrame = new CefFrame(this);
        }

        internal CefClient Client { get; }

        public CefBrowserHost GetHost() => _host;

        public CefFrame GetMainFrame() => _mainFrame;

        /// <summary>
        /// Returns what the receiving handler returns, where CEF returns whether the message could
        /// be sent.
        /// </summary>
        public bool SendProcessMessage(CefProcessId target, CefProcessMessage message)
        {
            if (target == CefProcessId.Browser)
                return Client.OnProcessMessageReceived(this, CefProcessId.Renderer, message);

            lock (CefRuntime.V8Lock)
                return CefRuntime.RenderProcessHandler?.OnProcessMessageReceived(this, CefProcessId.Browser, message) ?? false;
        }

        internal void Close()
        {
            _mainFrame.Load(null);
            Client.GetLifeSpanHandler()?.OnBeforeClose(this);
            Client.Release();
        }
    }

    public sealed class CefFrame
    {
        private static readonly Regex INLINE_SCRIPT = new Regex(@"<script(?![^>]*\bsrc\s*=)[^>]*>(.*?)</script>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static long _lastIdentifier;

        private readonly CefBrowser _browser;
        private CefV8Context _context;

        internal CefFrame(CefBrowser browser) { _browser = browser; }

        public long Identifier { get; } = Interlocked.Increment(ref _lastIdentifier);

        public string Url { get; private set; }

        public CefV8Context GetV8Context() => _context;

        public void LoadUrl(string url) => Load(url);

        /// <summary>
        /// Runs the code at once and ignores url and line, where CEF queues it and uses them in
        /// error reports.
        /// </summary>
        public void ExecuteJavaScript(string code, string url, int line) => _context?.TryEval(code, out _, out _);

        /// <summary>Releases the old context and, unless the url is null, runs the new page in a new one.</summary>
        internal void Load(string url)
        {
            lock (CefRuntime.V8Lock)
            {
                if (_context != null)
                    CefRuntime.RenderProcessHandler?.OnContextReleased(_browser, this, _context);
                _context = null;
                Url = url;
                if (url == null)
                    return;

                _context = new CefV8Context(_browser, this);
                CefRuntime.RenderProcessHandler?.OnContextCreated(_browser, this, _context);
                var uri = new Uri(url);
                if (uri.IsFile && File.Exists(uri.LocalPath))
                {
                    foreach (Match script in INLINE_SCRIPT.Matches(File.ReadAllText(uri.LocalPath)))
                        _context.TryEval(script.Groups[1].Value, out _, out _);
                }
            }
        }
    }

    public sealed class CefBrowserHost
    {
        internal CefBrowserHost() { }

        /// <summary>
        /// Does nothing here; CEF moves keyboard focus to or from the browser.
        /// </summary>
        public void SetFocus(bool focus) { }

        /// <summary>Opens a window titled with the window info's name.</summary>
        public void ShowDevTools(CefWindowInfo windowInfo, CefClient client, CefBrowserSettings settings, CefPoint inspectElementAt)
        {
            new Form { Text = windowInfo.Name }.Show();
        }
    }

    public sealed class CefWindowInfo
    {
        public string Name { get; private set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public static CefWindowInfo Create() => new CefWindowInfo();

        public void SetAsPopup(IntPtr parentHandle, string name) => Name = name;
    }

    public sealed class CefBrowserSettings
    {
        public CefState JavaScriptCloseWindows { get; set; }
    }

    public enum CefState
    {
        Default,
        Enabled,
        Disabled
    }

    public struct CefPoint { }
}
