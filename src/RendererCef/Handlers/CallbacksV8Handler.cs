/*
 * Keeps page callbacks registered through the native on and off functions, grouped by a lowercased
 * event id, and calls them when the host raises events. Execute checks the arguments, drops an
 * "on" prefix from the id, wraps the function together with its current V8 context, and adds it to
 * or removes it from the shared callback list. Registering for barcode scans sends a hook-up
 * message to the browser process. Removing the last barcode callback, through off or when a
 * frame's context is released, sends a hook-down message. OnSystemActive, OnBarcodeScanned and
 * OnSettingsApplying hand their event to InvokeCallbacks, which calls every callback stored under
 * that id.
 */
using System.Linq;
using Kiwi.Platform.Common.Interfaces;
using Xilium.CefGlue;
using System;

namespace Kiwi.Platform.Cef.RendererCef.Handlers
{
    internal class CallbacksV8Handler : CefV8Handler
    {
        private readonly INiceLogger _logger;

        public CallbacksV8Handler(INiceLogger logger)
        {
            _logger = logger;
        }

        #region Fields

        private const string METHOD_ON = "on";
        private const string METHOD_OFF = "off";

        private const string ON_TEST = "test";
        private const string ON_SYSTEM_ACTIVE = "systemactive";
        private const string ON_BARCODE_SCANNED = "barcodescanned";
        private const string ON_VISUAL_CONTROLLER_SETTINGS_APPLYING = "settingsapplying";

        private const string MESSAGE_HOOK_UP_BARCODE_READER = "hookUpBarcodeReader";
        private const string MESSAGE_HOOK_DOWN_BARCODE_READER = "hookDownBarcodeReader";

        /// <summary>
        /// Shared between Execute, which adds and removes entries, and the event methods, which
        /// read them; ids are stored lowercased and without the "on" prefix.
        /// </summary>
        private readonly CallbackList _registeredCallbacks = new CallbackList();

        #endregion

        #region Public Methods
        public void OnSystemActive()
        {
            InvokeCallbacks(ON_SYSTEM_ACTIVE);
        }

        public void OnBarcodeScanned(string code)
        {
            InvokeCallbacks(ON_BARCODE_SCANNED, code);
        }

        /// <summary>
        /// Drops the callbacks that belong to the released frame and then re-checks barcode
        /// listeners; when none are left it sends hook-down, even if none had ever been registered.
        /// </summary>
        public void OnContextReleased(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
            _registeredCallbacks.CleanUp(frame);

            if (_registeredCallbacks.GetAll(ON_BARCODE_SCANNED).Count == 0)
            {
                HookDownBarcodeReader(browser);
            }
        }

        public void OnSettingsApplying()
        {
            InvokeCallbacks(ON_VISUAL_CONTROLLER_SETTINGS_APPLYING);
        }

        #endregion

        internal static void HookDownBarcodeReader(CefBrowser browser)
        {
            browser.SendProcessMessage(CefProcessId.Browser, CefProcessMessage.Create(MESSAGE_HOOK_DOWN_BARCODE_READER));
        }

        private static void HookUpBarcodeReader(CefBrowser browser)
        {
            browser.SendProcessMessage(CefProcessId.Browser, CefProcessMessage.Create(MESSAGE_HOOK_UP_BARCODE_READER));
        }

        protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
        {
            try
            {
                var context = CefV8Context.GetCurrentContext();
                var browser = context.GetBrowser();

                // The name must be on or off, with exactly two arguments: a string id, then a
                // string or a function. A string second argument passes this check and is turned
                // away by the function check below.
                if (name == null || (!name.Equals(METHOD_ON) && !name.Equals(METHOD_OFF)) || arguments.Length != 2 || !arguments[0].IsString || (!arguments[1].IsString && !arguments[1].IsFunction))
                {
                    exception = "Empty or unknown method, wrong parameters count or wrong parameters type.";
                    returnValue = CefV8Value.CreateNull();
                    // Returning true with exception set makes CEF throw that message in the page,
                    // so a bad call shows up there as a JS error.
                    return true;
                }

                exception = null;
                returnValue = CefV8Value.CreateNull();

                // The id is lowercased before the prefix test, so "onBarcodeScanned" and
                // "ONBARCODESCANNED" both become "barcodescanned", while "test" stays "test".
                string callbackId = arguments[0].GetStringValue()?.ToLowerInvariant();
                if (callbackId != null && callbackId.StartsWith(METHOD_ON))
                {
                    callbackId = callbackId.Substring(METHOD_ON.Length);
                }

                if (!arguments[1].IsFunction)
                {
                    exception = "Param 1 must be a function";
                    return true;
                }
                // A new wrapper is built on every call and keeps the context current at the time
                // of the call, so the callback can be entered again later from the event methods.
                var callback = new V8Function(arguments[1], CefV8Context.GetCurrentContext());

                if (name.Equals(METHOD_OFF))
                {
                    _registeredCallbacks.Remove(callbackId, callback);
                    // Hook-down is sent only when the removal left no barcode callbacks; other ids
                    // never touch the reader.
                    if (callbackId == ON_BARCODE_SCANNED && _registeredCallbacks.GetAll(callbackId).Count == 0)
                    {
                        HookDownBarcodeReader(browser);
                    }
                    return true;
                }

                if (name.Equals(METHOD_ON))
                {
                    _registeredCallbacks.Add(callbackId, callback);
                }
                else
                {
                    throw new NotSupportedException();
                }

                // The test id calls the new callback at once, with no arguments, right after it is
                // stored.
                if (callbackId == ON_TEST)
                {
                    callback.Invoke();
                }

                if (callbackId == ON_BARCODE_SCANNED)
                {
                    // Hook-up is sent on every barcode registration, including a second
                    // registration of an id that is already registered.
                    HookUpBarcodeReader(browser);
                }

                return true;
            }
            catch (Exception e)
            {
                // The error is logged and also given back to the page as its exception, with an
                // undefined result; returning true marks the call as handled.
                _logger?.Error(this, e);
                returnValue = CefV8Value.CreateUndefined();
                exception = e.Message;
                return true;
            }
        }

        /// <summary>
        /// Each string argument becomes a V8 string, so OnBarcodeScanned("123") calls every
        /// barcodescanned callback with the single argument "123".
        /// </summary>
        private void InvokeCallbacks(string callbackId, params string[] args)
        {
            var callbacks = _registeredCallbacks.GetAll(callbackId);
            if (callbacks == null)
            {
                return;
            }
            foreach (V8Function cb in callbacks)
            {
                cb.Invoke(args.Select(CefV8Value.CreateString).ToArray());
            }
        }
    }
}
