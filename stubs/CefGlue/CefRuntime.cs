// Stand-in for Xilium.CefGlue (CEF): a plain, single-process runtime with only the members that the
// project uses. It keeps the command line, the custom schemes and the V8 extensions; see README.md.
using System;
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    public static class CefRuntime
    {
        /// <summary>All V8 work holds this lock.</summary>
        internal static readonly object V8Lock = new object();
        internal static readonly List<Tuple<string, string, CefV8Handler>> Extensions = new List<Tuple<string, string, CefV8Handler>>();
        internal static CefRenderProcessHandler RenderProcessHandler;

        public static readonly List<string> CustomSchemes = new List<string>();

        /// <summary>
        /// Empty here, whereas CefGlue's Load finds and loads the native CEF library.
        /// </summary>
        public static void Load() { }

        /// <summary>
        /// Ignores its arguments and calls the app's handlers at once in this one process, whereas
        /// CEF calls OnWebKitInitialized in each render process.
        /// </summary>
        public static void Initialize(CefMainArgs args, CefSettings settings, CefApp application, IntPtr windowsSandboxInfo)
        {
            application.OnBeforeCommandLineProcessing(null, CefCommandLine.Global);
            application.OnRegisterCustomSchemes(new CefSchemeRegistrar());
            RenderProcessHandler = application.GetRenderProcessHandler();
            RenderProcessHandler?.OnWebKitInitialized();
        }

        public static bool RegisterExtension(string extensionName, string javascriptCode, CefV8Handler handler)
        {
            Extensions.Add(Tuple.Create(extensionName, javascriptCode, handler));
            return true;
        }
    }

    public sealed class CefMainArgs
    {
        public CefMainArgs(string[] args) { }
    }

    public sealed class CefSettings { }

    public abstract class CefApp
    {
        protected internal virtual void OnBeforeCommandLineProcessing(string processType, CefCommandLine commandLine) { }

        protected internal virtual void OnRegisterCustomSchemes(CefSchemeRegistrar registrar) { }

        protected internal virtual CefRenderProcessHandler GetRenderProcessHandler() => null;
    }

    public sealed class CefCommandLine
    {
        private readonly Dictionary<string, string> _switches = new Dictionary<string, string>();

        public static CefCommandLine Global { get; } = new CefCommandLine();

        public void AppendSwitch(string name) => AppendSwitch(name, null);

        public void AppendSwitch(string name, string value) => _switches[name.TrimStart('-')] = value;

        public bool HasSwitch(string name) => _switches.ContainsKey(name);

        public string GetSwitchValue(string name) => _switches.TryGetValue(name, out var value) ? value : null;
    }

    public sealed class CefSchemeRegistrar
    {
        /// <summary>
        /// Keeps only the name and ignores the flags, which CEF applies to the scheme.
        /// </summary>
        public bool AddCustomScheme(string schemeName, bool isStandard, bool isLocal, bool isDisplayIsolated, bool isSecure, bool isCorsEnabled, bool isCspBypassing)
        {
            CefRuntime.CustomSchemes.Add(schemeName);
            return true;
        }
    }

    public abstract class CefRenderProcessHandler
    {
        protected internal virtual void OnWebKitInitialized() { }

        protected internal virtual void OnContextCreated(CefBrowser browser, CefFrame frame, CefV8Context context) { }

        protected internal virtual void OnContextReleased(CefBrowser browser, CefFrame frame, CefV8Context context) { }

        protected internal virtual bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message) => false;
    }

    public enum CefProcessId
    {
        Browser,
        Renderer
    }
}
