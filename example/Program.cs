/*
 * Runs a demo host: it reports one setting, subscribes a console printer to eight event types,
 * then fills a WinForms window with one kiosk browser and runs the message loop until the window
 * closes. Print<T> registers with the EventBus singleton a handler that prints the event's public
 * properties and then runs an optional follow-up. ExampleBrowser hands each client it creates a
 * single exact-match identity, and ExampleClient prints each process message it receives before
 * the base client handles it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Kiwi.Platform.Cef.KiwiCef;
using Kiwi.Platform.Common.Interfaces;
using Kiwi.Platform.Configuration.Settings;
using Kiwi.Platform.Modules.Events;
using Kiwi.Platform.Modules.Events.Events;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

namespace Kiwi.Platform.Cef.Example
{
    /// <summary>
    /// The host's part: a window with one kiosk browser that loads the page given on the command
    /// line (usage: KiwiExample.exe [page.html [identity]]), printing each event that the page raises
    /// and each message that reaches its client.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs the UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            var logger = new NiceLogger(Console.Out);
            // Reading Instance here loads Config\GlobalSettings.ini, if it exists, before any
            // browser is built.
            logger.Info(typeof(Program), "AllowInsecureApi: " + GlobalSettings.Instance.AllowInsecureApi);

            // The IDisposable each subscription returns is dropped, so these printers stay
            // subscribed for the life of the process.
            Print<SwitchTargetEvent>();
            Print<ShowTargetEvent>();
            Print<CreateTargetEvent>();
            Print<DestroyTargetEvent>();
            Print<ScreensaverEvent>();
            Print<PlaybackStopEvent>();
            Print<RemoteCefProcessMessageEvent>();
            // As a player would: the medium ends a second after it starts.
            Print<PlaybackPlayEvent>(e => Task.Delay(1000).ContinueWith(t => e.OnPlaybackFinished()));

            var page = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "page.html"));
            var browser = new ExampleBrowser(logger, new Uri(page).AbsoluteUri, args.Length > 1 ? args[1] : "main") { Dock = DockStyle.Fill };
            var form = new Form { Text = "Kiwi", Width = 1024, Height = 768 };
            form.Controls.Add(browser);
            // A browser is disposed off the main thread.
            form.FormClosed += (s, e) => Task.Run(() => browser.Dispose()).Wait();
            Application.Run(form);
        }

        private static void Print<T>(Action<T> then = null)
        {
            EventBus.Instance.SubscribeToEvent<T>(SubscribingModules.All, e =>
            {
                // Values go through string concatenation, so a null shows as nothing and a type
                // without its own ToString, such as PlayOptions, shows its type name; a
                // PlaybackStopEvent with id a prints PlaybackStopEvent: MediumReferenceId=a.
                Console.WriteLine(typeof(T).Name + ": " + string.Join(", ", typeof(T).GetProperties().Select(p => p.Name + "=" + p.GetValue(e))));
                // The follow-up runs after printing, on the thread that sent the event.
                then?.Invoke(e);
            });
        }
    }

    internal class ExampleBrowser : KiwiCefWebBrowser
    {
        private readonly INiceLogger _logger;
        private readonly string _identity;

        public ExampleBrowser(INiceLogger logger, string url, string identity) : base(logger)
        {
            _logger = logger;
            _identity = identity;
            StartUrl = url;
        }

        public override void Free() => FreeInstance(this, true);

        protected override CefWebClient CreateWebClient()
        {
            return new ExampleClient(this, new[] { new BrowserIdentity(_identity, BrowserIdentity.MatchType.Exact) }, _logger);
        }
    }

    internal class ExampleClient : KiwiCefWebClient
    {
        public ExampleClient(KiwiCefWebBrowser core, BrowserIdentity[] identities, INiceLogger logger) : base(core, identities, logger)
        {
        }

        /// <summary>
        /// Prints the message, its name and arguments, and hands it on.
        /// </summary>
        protected override bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            Console.WriteLine("Message: " + message.Name + "(" + string.Join(", ", Enumerable.Range(0, message.Arguments.Count).Select(i => Format(message.Arguments.GetValue(i)))) + ")");
            // Printing does not change handling: the base client's answer is returned as is.
            return base.OnProcessMessageReceived(browser, sourceProcess, message);
        }

        /// <summary>
        /// Doubles use the invariant culture, so 1.5 never prints as 1,5; dictionaries recurse, so
        /// one holding a=1 and b='x' prints { a: 1, b: 'x' }, and every other value type, lists
        /// included, prints null.
        /// </summary>
        private static string Format(CefValue value)
        {
            switch (value.GetValueType())
            {
                case CefValueType.Bool:
                    return value.GetBool() ? "true" : "false";
                case CefValueType.Int:
                    return value.GetInt().ToString(CultureInfo.InvariantCulture);
                case CefValueType.Double:
                    return value.GetDouble().ToString(CultureInfo.InvariantCulture);
                case CefValueType.String:
                    return "'" + value.GetString() + "'";
                case CefValueType.Dictionary:
                    var dictionary = value.GetDictionary();
                    return "{ " + string.Join(", ", dictionary.GetKeys().Select(k => k + ": " + Format(dictionary.GetValue(k)))) + " }";
                default:
                    return "null";
            }
        }
    }
}
