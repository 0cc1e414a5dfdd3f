/*
 * Declares kiwi.on(callbackId, callback) and kiwi.off(callbackId, callback) as two native
 * functions that share the single handler passed in. That handler tells them apart by the function
 * name, on or off.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class RegisterCallbackExtension : IV8Extension
    {
        #region Overrides of Extension

        /// <summary>
        /// This name has no "Ext_" prefix, unlike names built by ExtensionBase.
        /// </summary>
        public string Name => "RegisterCallbackExtension";

        /// <summary>
        /// Both wrappers always pass two arguments, so a callback the page leaves out arrives as
        /// undefined instead of as a shorter argument list.
        /// </summary>
        public string Javascript =>
            @"var kiwi;
                                    if (!kiwi)
                                      kiwi = {};
                                    (function() {
                                      kiwi.on = function(callbackId, callback) {
                                        native function on(callbackId, callback);
                                        return on(callbackId, callback);
                                      };
                                      kiwi.off = function(callbackId, callback) {
                                        native function off(callbackId, callback);
                                        return off(callbackId, callback);
                                      };
                                    })();";

        public CefV8Handler Handler { get; }

        #endregion
        public RegisterCallbackExtension(CefV8Handler handler)
        {
            Handler = handler;
        }
    }
}
