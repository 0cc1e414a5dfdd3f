/*
 * Checks the kiwi object that each page gets. It covers every API name being a function, target,
 * screensaver, playback and dev tools calls raising their events or window, remote calls reaching
 * only browsers whose identity matches, and request arguments keeping their value types. It also
 * covers callbacks, logs, CSS injection and page dialogs. Each test passes page script to
 * Pages.With and drives the page through Eval. As the tests use them, Pages.Events returns the
 * events of one type raised by the given call, and a page's Messages hold the process messages
 * that reached that browser.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Kiwi.Platform.Cef.KiwiCef;
using Kiwi.Platform.Configuration;
using Kiwi.Platform.Configuration.Enums.Paths;
using Kiwi.Platform.Configuration.Settings;
using Kiwi.Platform.Modules.Events;
using Kiwi.Platform.Modules.Events.Events;
using Xilium.CefGlue;
using Xunit;

namespace Kiwi.Platform.Cef.Tests
{
    public class PageApiTests
    {
        [Fact]
        public void EveryPageHasTheKiwiApi()
        {
            // kiwi.system.getIdleTime is not in this list and is added separately below, because
            // it sits on a nested object.
            const string NAMES = "switchTarget showTarget hideTarget createTarget destroyTarget moveTarget switchContent showContent hideContent "
                + "runScreensaver showDevTools loadUrl printPage resetBrowser switchLanguage buttonClick contentSelect hdmiSwitch showKeyboard "
                + "hideKeyboard playMedium stopMedium purgePrintQueue comPort printerStatus getApiVersion on off createLog injectCss "
                + "showDevToolsRemote loadUrlRemote printPageRemote resetBrowserRemote switchLanguageRemote buttonClickRemote";

            // Maps each name to its typeof, keeps only the first occurrence of each result and
            // joins them. The result is exactly "function" only when all are functions; a missing
            // one would add ",undefined".
            Pages.With("", page => Assert.Equal("function", page.Eval(
                $"'{NAMES}'.split(' ').map(function(n) {{ return typeof kiwi[n]; }}).concat(typeof kiwi.system.getIdleTime).filter(function(t, i, all) {{ return all.indexOf(t) == i; }}).join()").GetStringValue()));
        }

        [Fact]
        public void TargetCallsSendTheirEvents()
        {
            Pages.With("", page =>
            {
                // This batch covers showTarget with a non-number width ('wide') and showContent
                // with fractional arguments, alongside the plain calls.
                var shown = Pages.Events<ShowTargetEvent>(() => page.Eval(
                    "kiwi.showTarget('a', 10, 20, 300, 400); kiwi.showTarget('b', 10, 20, 'wide', 400); kiwi.hideTarget('c'); kiwi.moveTarget('d', 1, 2, 3, 4); kiwi.showContent('e', 1.5, 2); kiwi.hideContent('f')"));
                // Traced: 'wide' keeps the location but leaves the size empty, hideTarget has no
                // location or size, moveTarget leaves Show empty, showContent has Show True and
                // nothing else, and hideContent has Show False.
                Assert.Equal(new[] { "a True 10,20 300,400", "b True 10,20 ", "c False  ", "d  1,2 3,4", "e True  ", "f False  " },
                    shown.Select(e => $"{e.Target} {e.Show} {e.Location} {e.Size}"));

                // switchContent raises a SwitchTargetEvent too, as target h shows.
                Assert.Equal(new[] { "g", "h" }, Pages.Events<SwitchTargetEvent>(() => page.Eval("kiwi.switchTarget('g'); kiwi.switchContent('h')")).Select(e => e.Target));
                Assert.Equal("i", Assert.Single(Pages.Events<CreateTargetEvent>(() => page.Eval("kiwi.createTarget('i')"))).Target);
                Assert.Equal("j", Assert.Single(Pages.Events<DestroyTargetEvent>(() => page.Eval("kiwi.destroyTarget('j')"))).Target);
                // A bare showTarget message sent to the browser process, with no arguments, must
                // raise no event.
                Assert.Empty(Pages.Events<ShowTargetEvent>(() => page.Browser.SendProcessMessage(CefProcessId.Browser, CefProcessMessage.Create("showTarget"))));
            });
        }

        [Fact]
        public void RunScreensaverSendsItsEvent()
        {
            Pages.With("", page => Assert.Single(Pages.Events<ScreensaverEvent>(() => page.Eval("kiwi.runScreensaver()"))));
        }

        [Fact]
        public void ShowDevToolsOpensAWindowOnlyWhenInsecureApiIsAllowed()
        {
            // DevTools windows are found by their title among the open forms.
            Func<Form[]> devTools = () => Application.OpenForms.Cast<Form>().Where(f => f.Text == "DevTools").ToArray();
            Pages.With("", page =>
            {
                // With AllowInsecureApi false, the value the finally below restores, no window may
                // open.
                page.Eval("kiwi.showDevTools()");
                Assert.Empty(devTools());

                GlobalSettings.Instance.AllowInsecureApi = true;
                try
                {
                    page.Eval("kiwi.showDevTools()");
                }
                finally
                {
                    GlobalSettings.Instance.AllowInsecureApi = false;
                }
                // Exactly one window must have opened; closing it keeps it out of later checks of
                // the open forms.
                Assert.Single(devTools()).Close();
            });
        }

        [Fact]
        public void PlayMediumSendsItsEventAndRunsOnFinishedWhenThePlayerEnds()
        {
            Pages.With("var finished = [];", page =>
            {
                string id = null;
                // The id that playMedium returns is captured inside the delegate, so it can be
                // matched against the event's MediumReferenceId.
                var play = Assert.Single(Pages.Events<PlaybackPlayEvent>(() => id = page.Eval(
                    "kiwi.playMedium('media/clip.mp4', 'video/mp4', { loop: true, volume: 0.5, onFinished: function(id) { finished.push(id); } })").GetStringValue()));
                Assert.Equal(id, play.MediumReferenceId);
                // A relative url is resolved against the page's StartUrl by Uri rules, while an
                // absolute one passes unchanged, as the next test checks.
                Assert.Equal(new Uri(new Uri(page.StartUrl), "media/clip.mp4").AbsoluteUri, play.Url);
                Assert.Equal("video/mp4", play.Mime);
                Assert.True(play.Options.Loop);
                Assert.Equal(0.5, play.Options.Volume);

                // The test calls OnPlaybackFinished directly, and the page's onFinished callback
                // must then receive the same id.
                play.OnPlaybackFinished();
                Assert.Equal(id, page.Eval("finished.join()").GetStringValue());
                Assert.Equal(id, Assert.Single(Pages.Events<PlaybackStopEvent>(() => page.Eval($"kiwi.stopMedium('{id}')"))).MediumReferenceId);
            });
        }

        [Fact]
        public void PlayOptionsTakeTheKeysOfTheirPropertiesInAnyCase()
        {
            Pages.With("", page =>
            {
                // LOOP and Volume must match loop and volume whatever their case, and the unknown
                // key "other" must not stop the call.
                var play = Assert.Single(Pages.Events<PlaybackPlayEvent>(() => page.Eval("kiwi.playMedium('http://media/clip.mp4', 'video/mp4', { LOOP: true, Volume: 1, other: 'x' })")));
                Assert.Equal("http://media/clip.mp4", play.Url);
                Assert.True(play.Options.Loop);
                Assert.Equal(1, play.Options.Volume);
                // A loop value that is not a boolean makes playMedium raise no event at all.
                Assert.Empty(Pages.Events<PlaybackPlayEvent>(() => page.Eval("kiwi.playMedium('clip.mp4', 'video/mp4', { loop: 'yes' })")));
            });
        }

        [Fact]
        public void RemoteCallsReachTheBrowsersWhoseIdentityMatches()
        {
            // Three browsers are nested, and each With takes an identity as its last argument:
            // sender and other as Exact, kiosk-main as Like.
            Pages.With("", sender => Pages.With("", kiosk => Pages.With("", other =>
            {
                // 'kiosk' must reach only the browser whose Like identity is kiosk-main, and
                // neither Exact identity.
                sender.Eval("kiwi.buttonClickRemote('kiosk', { name: 'ok', count: 2 })");
                // The object argument arrives as a dictionary at index 0, with its string and its
                // int kept.
                var button = Assert.Single(kiosk.Messages, m => m.Name == "buttonClick").Arguments.GetDictionary(0);
                Assert.Equal("ok 2", button.GetString("name") + " " + button.GetInt("count"));
                Assert.DoesNotContain(other.Messages.Concat(sender.Messages), m => m.Name == "buttonClick");

                // '*' must reach all three browsers once each, the sender included.
                sender.Eval("kiwi.resetBrowserRemote('*')");
                Assert.All(new[] { sender, kiosk, other }, b => Assert.Single(b.Messages, m => m.Name == "resetBrowser"));
            }, new BrowserIdentity("other", BrowserIdentity.MatchType.Exact)), new BrowserIdentity("kiosk-main", BrowserIdentity.MatchType.Like)), new BrowserIdentity("sender", BrowserIdentity.MatchType.Exact));
        }

        [Fact]
        public void RequestsReachTheClientWithTheirArguments()
        {
            Pages.With("", page =>
            {
                // Traced: 1 gives Int and 2.5 gives Double, so whole numbers are sent as Int. null
                // gives Null, and the object gives a Dictionary whose nested object is a
                // dictionary too.
                page.Eval("kiwi.contentSelect(1, 2.5, 'text', true, null, { nested: { value: 'x' } })");
                var arguments = Assert.Single(page.Messages, m => m.Name == "contentSelect").Arguments;
                Assert.Equal(new[] { CefValueType.Int, CefValueType.Double, CefValueType.String, CefValueType.Bool, CefValueType.Null, CefValueType.Dictionary },
                    Enumerable.Range(0, arguments.Count).Select(i => arguments.GetValue(i).GetValueType()).ToArray());
                Assert.Equal("1 2.5 text True x", $"{arguments.GetInt(0)} {arguments.GetDouble(1)} {arguments.GetString(2)} {arguments.GetBool(3)} {arguments.GetDictionary(5).GetDictionary("nested").GetString("value")}");
            });
        }

        [Fact]
        public void CallbacksRunOnTheirEventsUntilOffOrReload()
        {
            // Sends onSystemActive to the renderer side; the test expects this to run the page's
            // 'systemactive' callbacks.
            Action<TestBrowser> systemActive = page => page.Browser.SendProcessMessage(CefProcessId.Renderer, CefProcessMessage.Create("onSystemActive"));
            Pages.With("var calls = []; function log(id) { return function() { calls.push(id); }; } var active = log('active');", page =>
            {
                page.Eval("kiwi.on('test', log('test')); kiwi.on('onSettingsApplying', log('settings')); kiwi.on('systemactive', active)");
                EventBus.Instance.SendEvent("Tests", "Tests", "1.0.0.0", new VisualControllerSettingsApplying());
                systemActive(page);
                page.Eval("kiwi.off('systemactive', active)");
                systemActive(page);
                // Each callback ran once, and the second systemActive after off added nothing.
                Assert.Equal("test,settings,active", page.Eval("calls.join()").GetStringValue());

                // on needs a function as its second argument; a missing callback or a string fails
                // as InvalidOperationException in the caller.
                Assert.Throws<InvalidOperationException>(() => page.Eval("kiwi.on('test')"));
                Assert.Throws<InvalidOperationException>(() => page.Eval("kiwi.on('test', 'not a function')"));

                page.Eval("kiwi.on('systemactive', function() { kiwi.hideKeyboard(); })");
                // Loading the start url again makes a new context, and a callback registered
                // before it must not run, so no hideKeyboard message may follow.
                page.Browser.GetMainFrame().LoadUrl(page.StartUrl);
                systemActive(page);
                Assert.DoesNotContain(page.Messages, m => m.Name == "hideKeyboard");
            });
        }

        [Fact]
        public void LogLinesGoToTheirFileOrTheLogger()
        {
            // A named log is written to this file in the Logs folder.
            var file = Confman.PathDirectory.GetFolderPath(KnownFolder.Logs, "page-test.log");
            File.Delete(file);
            Pages.With("", page =>
            {
                // The named log gets the bare line in its file. The unnamed log goes to the logger
                // as level, source and text separated by tabs. A name climbing out of the folder
                // with '..' is refused.
                page.Eval("kiwi.createLog('page-test.log').writeLine('line 1'); kiwi.createLog().writeLine(42)");
                Assert.Equal(new[] { "line 1" }, File.ReadAllLines(file));
                Assert.Contains("INFO\tLogExtension\t42", TestBrowser.LOG.ToString());
                Assert.Throws<InvalidOperationException>(() => page.Eval("kiwi.createLog('../x').writeLine('x')"));

                // A write that fails, here on a thread that then ends, leaves the file free for the next writer.
                var retried = Confman.PathDirectory.GetFolderPath(KnownFolder.Logs, "page-retry.log");
                File.Delete(retried);
                // A directory at the log's path makes opening the file fail.
                Directory.CreateDirectory(retried);
                // Once the directory is removed, the write from the test thread must create the
                // file holding only "kept", not the lost line.
                var failing = new Thread(() => Assert.Throws<InvalidOperationException>(() => page.Eval("kiwi.createLog('page-retry.log').writeLine('lost')")));
                failing.Start();
                failing.Join();
                Directory.Delete(retried);
                page.Eval("kiwi.createLog('page-retry.log').writeLine('kept')");
                Assert.Equal(new[] { "kept" }, File.ReadAllLines(retried));
            });
        }

        [Fact]
        public void GetApiVersionAnswersTheVersion()
        {
            // The same value is checked after the purge test's work.
            Pages.With("", page => Assert.Equal("0.1", page.Eval("kiwi.getApiVersion()").GetStringValue()));
        }

        [Fact]
        public void InjectCssAppendsAStyleNodeToTheBody()
        {
            // The page script supplies a minimal document, since this engine has no DOM. injectCss
            // must create a style element with the CSS as its innerHTML and append it to body.
            Pages.With("var document = { body: { nodes: [], appendChild: function(n) { this.nodes.push(n); } }, createElement: function(tag) { return { tag: tag }; } };", page =>
            {
                page.Eval("kiwi.injectCss('p { color: red; }')");
                Assert.Equal("style p { color: red; }", page.Eval("document.body.nodes.map(function(n) { return n.tag + ' ' + n.innerHTML; }).join()").GetStringValue());
            });
        }

        [Fact]
        public void PageDialogsAreConfirmedByTheKioskJsDialogHandler()
        {
            // The kiosk's handler must answer confirm with true and prompt with an empty string
            // instead of its default "guest". alert returns, and the script goes on to push its
            // third entry.
            Pages.With("var answers = [confirm('Print the receipt?'), prompt('Name?', 'guest')]; alert('Paid'); answers.push('after alert');", page =>
                Assert.Equal("[true,\"\",\"after alert\"]", page.Eval("JSON.stringify(answers)").GetStringValue()));
        }
    }
}
