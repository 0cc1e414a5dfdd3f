using System;
using System.Collections.Generic;
using System.IO;
using Kiwi.Platform.Cef.KiwiCef;
using Kiwi.Platform.Common.Interfaces;
using Kiwi.Platform.Configuration.Settings;
using Kiwi.Platform.Modules.Events;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Kiwi.Platform.Cef.Tests
{
    /// <summary>
    /// The embedding program's part: a pooled browser with a client that keeps the messages it gets.
    /// </summary>
    public class TestBrowser : KiwiCefWebBrowser
    {
        public static readonly StringWriter LOG = new StringWriter();
        private static readonly INiceLogger LOGGER = new NiceLogger(LOG);
        private readonly BrowserIdentity[] _identities;

        static TestBrowser()
        {
            // The settings that the process starts CEF with: one switch on, one off, and a Pepper Flash plug-in.
            GlobalSettings.Instance.MuteAudio = true;
            GlobalSettings.Instance.EnableFlash = true;
            var flashFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "Macromed", "Flash");
            Directory.CreateDirectory(flashFolder);
            File.WriteAllText(Path.Combine(flashFolder, "pepflashplayer64_9_0_0_1.dll"), "");
            File.WriteAllText(Path.Combine(flashFolder, "pepflashplayer64_32_0_0_465.dll"), "");
        }

        public TestBrowser(string url, BrowserIdentity[] identities) : base(LOGGER)
        {
            StartUrl = url;
            _identities = identities;
        }

        public List<CefProcessMessage> Messages { get; } = new List<CefProcessMessage>();

        public override void Free() => FreeInstance(this, true);

        protected override CefWebClient CreateWebClient() => new TestClient(this, _identities);

        private class TestClient : KiwiCefWebClient
        {
            private readonly TestBrowser _core;

            public TestClient(TestBrowser core, BrowserIdentity[] identities) : base(core, identities, LOGGER)
            {
                _core = core;
            }

            protected override bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
            {
                _core.Messages.Add(message);
                return base.OnProcessMessageReceived(browser, sourceProcess, message);
            }
        }
    }

    public static class Pages
    {
        /// <summary>
        /// Runs the test on a browser that has loaded a page with the script, and closes it.
        /// </summary>
        public static void With(string script, Action<TestBrowser> test, params BrowserIdentity[] identities)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".html");
            File.WriteAllText(path, "<html><body><script>" + script + "</script></body></html>");
            var browser = new TestBrowser(new Uri(path).AbsoluteUri, identities);
            try
            {
                browser.CreateControl();
                test(browser);
            }
            finally
            {
                browser.Close(true);
            }
        }

        /// <summary>
        /// The value of the code in the page; a JavaScript error becomes an exception.
        /// </summary>
        public static CefV8Value Eval(this TestBrowser browser, string code)
        {
            if (!browser.Browser.GetMainFrame().GetV8Context().TryEval(code, out var value, out var exception))
                throw new InvalidOperationException(exception.Message);
            return value;
        }

        /// <summary>
        /// The events of type T that the event bus delivers while the action runs.
        /// </summary>
        public static List<T> Events<T>(Action action)
        {
            var events = new List<T>();
            using (EventBus.Instance.SubscribeToEvent<T>(SubscribingModules.All, events.Add))
                action();
            return events;
        }
    }
}
