/*
 * Runs in each renderer process and wires the page-facing kiwi JavaScript API to the browser
 * process. When WebKit starts, it builds the handlers and registers every extension with CEF; most
 * extensions share one handler that forwards calls as process messages. The callbacks and playback
 * handlers are kept in fields because later events reach them. Messages coming back from the
 * browser process are routed by name to those two handlers, and releasing a script context lets
 * them drop callbacks tied to it. OnWebKitInitialized must run before the other overrides, since
 * they use the fields it sets.
 */
using Kiwi.Platform.Cef.RendererCef.Handlers;
using Kiwi.Platform.Common.Interfaces;
using Kiwi.Platform.KiwiKiosk.PrinterStatus.Interfaces;
using Xilium.CefGlue;
using Kiwi.Platform.Cef.RendererCef.V8Extensions;
using Kiwi.Platform.Cef.RendererCef.V8Extensions.AsyncExtensions;
using Kiwi.Platform.Cef.RendererCef.V8Extensions.AsyncExtensions.SystemExtensions;
using Kiwi.Platform.Cef.RendererCef.V8Extensions.LogExtension;
using Kiwi.Platform.Cef.RendererCef.V8Extensions.Targets;

namespace Kiwi.Platform.Cef.KiwiCef
{
	public class KiwiCefRenderProcessHandler : CefRenderProcessHandler
    {
        #region Internal Buffers

        /// <summary>
        /// The logger comes from the process-wide XiliumProcessHelper and is passed to every
        /// handler built below.
        /// </summary>
        private readonly INiceLogger _logger = XiliumProcessHelper.Logger;
        private CallbacksV8Handler _callbacksHandler;
        private PlaybackV8Handler _playbackHandler;

        #endregion

        #region Handler methods

        /// <summary>
        /// Registers every kiwi.* extension with its handler.
        /// </summary>
        protected override void OnWebKitInitialized()
        {
            // One SendMessageV8Handler serves all the plain command extensions; each call becomes
            // a process message named after the called function.
            var sendMessageHandler = new SendMessageV8Handler(_logger);
            _callbacksHandler = new CallbacksV8Handler(_logger);
            _playbackHandler = new PlaybackV8Handler(_logger);

#pragma warning disable CS0618 // The obsolete content extensions stay for the pages that still call them.
            var extensions = new IV8Extension[]
            {
                new SwitchTargetExtension(sendMessageHandler),
                new ShowTargetExtension(sendMessageHandler),
                new HideTargetExtension(sendMessageHandler),
                new CreateTargetExtension(sendMessageHandler),
                new DestroyTargetExtension(sendMessageHandler),
                new MoveTargetExtension(sendMessageHandler),
                new SwitchContentExtension(sendMessageHandler),
                new ShowContentExtension(sendMessageHandler),
                new HideContentExtension(sendMessageHandler),
                new RunScreensaverExtension(sendMessageHandler),
                new ShowDevToolsExtension(sendMessageHandler),
                new LoadUrlExtension(sendMessageHandler),
                new PrintPageExtension(sendMessageHandler),
                new ResetBrowserExtension(sendMessageHandler),
                new SwitchLanguageExtension(sendMessageHandler),
                new ButtonClickExtension(sendMessageHandler),
                new ContentSelectExtension(sendMessageHandler),
                new HdmiSwitchExtension(sendMessageHandler),
                new ShowKeyboardExtension(sendMessageHandler),
                new HideKeyboardExtension(sendMessageHandler),
                new StopMediumExtension(sendMessageHandler),
                new RegisterCallbackExtension(_callbacksHandler),
                new LogExtension(_logger),
                new GetApiVersionExtension(new GetApiVersionV8Handler()),
                new GetIdleTimeExtension(new GetIdleTimeV8Handler()),
                new PrinterStatusExtension(new PrinterStatusV8Handler(_logger)),
                new InjectCssExtension(),
                new PlayMediumExtension(_playbackHandler),
                new PurgePrintQueueExtension(new PurgePrintQueueV8Handler(_logger)),
                new ComPortExtension(new ComPortV8Handler(_logger))
            };
#pragma warning restore CS0618

            // Each extension is registered under its own name, with its own JavaScript source and
            // handler.
            foreach (var extension in extensions)
                CefRuntime.RegisterExtension(extension.Name, extension.Javascript, extension.Handler);
        }

        protected override void OnContextReleased(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
            // Both handlers drop callbacks registered from the released frame, so none is later
            // invoked in a dead context.
            _callbacksHandler.OnContextReleased(browser, frame, context);
            _playbackHandler.OnContextReleased(browser, frame, context);
        }

        /// <summary>
        /// Passes the browser's messages to the page's callbacks.
        /// </summary>
        protected override bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            // Argument 0 carries a string for the scanned barcode and for the finished medium's
            // reference id; the settings and activity notices carry no argument. Unknown names
            // return false, which leaves the message unhandled here.
            switch (message.Name)
            {
                case "onBarcodeScanned":
                    _callbacksHandler.OnBarcodeScanned(message.Arguments.GetString(0));
                    return true;
                case "onPlaybackFinished":
                    _playbackHandler.OnPlaybackFinished(message.Arguments.GetString(0));
                    return true;
                case "onSettingsApplying":
                    _callbacksHandler.OnSettingsApplying();
                    return true;
                case "onSystemActive":
                    _callbacksHandler.OnSystemActive();
                    return true;
                default:
                    return false;
            }
        }

        #endregion
    }
}
