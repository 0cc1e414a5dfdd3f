/*
 * Exposes the kiosk's scripting API on the browser side. Each public method first passes a
 * permission check, then either opens developer tools for a browser or posts an event to the
 * shared EventBus for other modules to act on. Every event is sent with the same fixed sender name
 * and version strings. The permission rule lives in one virtual method, so a subclass can narrow
 * or widen which methods may run. Here, only ShowDevTools is gated by a setting.
 */
using System;
using System.Windows;
using Kiwi.Platform.Cef.Exceptions;
using Kiwi.Platform.Common.Interfaces;
using Kiwi.Platform.Configuration.Settings;
using Kiwi.Platform.Modules.Events;
using Kiwi.Platform.Modules.Events.Events;
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.KiwiCef
{
    public class KiwiApiProvider
    {
        public KiwiApiProvider(INiceLogger logger)
        {
            _logger = logger;
        }

        public void ShowDevTools(CefBrowser browser)
        {
            VerifyMethodAllowed(nameof(ShowDevTools));
            ShowDevToolsImpl(browser);
        }

        /// <summary>
        /// Turns a refused check into ApiMethodNotAllowedException carrying the method name, so the
        /// requested action is never started.
        /// </summary>
        protected void VerifyMethodAllowed(string methodName)
        {
            if (!CheckMethodAllowed(methodName))
                throw new ApiMethodNotAllowedException(methodName);
        }

        /// <summary>
        /// Blank names are refused. ShowDevTools is allowed only while
        /// GlobalSettings.Instance.AllowInsecureApi is true, and any other non-blank name is
        /// allowed.
        /// </summary>
        protected virtual bool CheckMethodAllowed(string methodName)
        {
            if (string.IsNullOrWhiteSpace(methodName))
                return false;

            return methodName != nameof(ShowDevTools) || GlobalSettings.Instance.AllowInsecureApi;
        }

        public void SwitchTarget(string target)
        {
            VerifyMethodAllowed(nameof(SwitchTarget));

            EventBus.Instance.SendEvent("KiwiApiProvider", "KiwiApiProvider", "1.0.0.0", new SwitchTargetEvent(target));
        }

        public void RunScreensaver()
        {
            VerifyMethodAllowed(nameof(RunScreensaver));

            EventBus.Instance.SendEvent("KiwiApiProvider", "KiwiApiProvider", "1.0.0.0", new ScreensaverEvent("Kiosk", "KiwiApiProvider"));
        }

        public void ShowTarget(string target, Point? location, Size? size)
        {
            VerifyMethodAllowed(nameof(ShowTarget));

            EventBus.Instance.SendEvent("KiwiApiProvider", "KiwiApiProvider", "1.0.0.0", new ShowTargetEvent(target, true, location, size));
        }

        public void HideTarget(string target)
        {
            VerifyMethodAllowed(nameof(HideTarget));

            EventBus.Instance.SendEvent("KiwiApiProvider", "KiwiApiProvider", "1.0.0.0", new ShowTargetEvent(target, false, null, null));
        }
        public void CreateTarget(string target)
        {
            VerifyMethodAllowed(nameof(CreateTarget));

            EventBus.Instance.SendEvent("KiwiApiProvider", "KiwiApiProvider", "1.0.0.0", new CreateTargetEvent(target));
        }
        public void DestroyTarget(string target)
        {
            VerifyMethodAllowed(nameof(DestroyTarget));

            EventBus.Instance.SendEvent("KiwiApiProvider", "KiwiApiProvider", "1.0.0.0", new DestroyTargetEvent(target));
        }

        /// <summary>
        /// Show, hide and move share ShowTargetEvent. Its visibility flag is true to show, false to
        /// hide, and null here, so only the location and size are supplied.
        /// </summary>
        public void MoveTarget(string target, Point? location, Size? size)
        {
            VerifyMethodAllowed(nameof(MoveTarget));

            EventBus.Instance.SendEvent("KiwiApiProvider", "KiwiApiProvider", "1.0.0.0", new ShowTargetEvent(target, null, location, size));
        }

        public void PlayMedium(string mediumReferenceId, string url, string mime, PlaybackPlayEvent.PlayOptions options, Action playbackFinishedCallback = null)
        {
            VerifyMethodAllowed(nameof(PlayMedium));

            var playbackEvent = new PlaybackPlayEvent(mediumReferenceId, url, mime, options);
            // The callback is wrapped into the event's PlaybackFinished handler, and the handler's
            // sender and arguments are dropped.
            if (playbackFinishedCallback != null)
            {
                playbackEvent.PlaybackFinished += (s, e) => playbackFinishedCallback.Invoke();
            }

            EventBus.Instance.SendEvent("KiwiApiProvider", "KiwiApiProvider", "1.0.0.0", playbackEvent);
        }

        public void StopMedium(string referenceId)
        {
            VerifyMethodAllowed(nameof(StopMedium));

            var playbackEvent = new PlaybackStopEvent(referenceId);
            EventBus.Instance.SendEvent("KiwiApiProvider", "KiwiApiProvider", "1.0.0.0", playbackEvent);
        }

		#region Private Buffers

		protected readonly INiceLogger _logger;
        #endregion

		#region Internal Functions

		private void ShowDevToolsImpl(CefBrowser browser)
        {
            // Opens the developer tools in a popup window with no parent handle, an empty client,
            // default settings and a default (0,0) inspect point.
            var host = browser.GetHost();
            var wi = CefWindowInfo.Create();
            wi.SetAsPopup(IntPtr.Zero, "DevTools");
            host.ShowDevTools(wi, new DevToolsWebClient(), new CefBrowserSettings(), new CefPoint());
        }

        internal class DevToolsWebClient : CefClient
        {
        }

		#endregion
	}
}
