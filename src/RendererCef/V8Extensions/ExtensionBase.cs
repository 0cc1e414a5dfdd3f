/*
 * Serves as the base for extensions that expose one native function as kiwi.MemberName. Subclasses
 * supply the member name and a comma-separated parameter list, and the handler given to the
 * constructor receives each call.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    internal abstract class ExtensionBase : IV8Extension
    {
        #region Fields and Properties

        public abstract string MemberName { get; }

        public abstract string ArgumentNames { get; }

        public CefV8Handler Handler { get; }

        #endregion

        #region Constructor

        internal ExtensionBase(CefV8Handler handler)
        {
            Handler = handler;
        }

        #endregion

        #region Implementation of Extension

        /// <summary>
        /// The extension name takes the "Ext_" prefix, for example "Ext_hdmiSwitch", so members
        /// with different names get different extension names.
        /// </summary>
        public string Name => "Ext_" + MemberName;

        /// <summary>
        /// For hdmiSwitch with "port" this yields "kiwi.hdmiSwitch = function(port) { native
        /// function hdmiSwitch(port); return hdmiSwitch(port); };" inside an immediately run
        /// function, so the call returns the handler's result.
        /// </summary>
        public virtual string Javascript
            =>
                @"var kiwi;
                                    if (!kiwi)
                                      kiwi = {};
                                    (function() {
                                      kiwi." + MemberName + " = function(" + ArgumentNames + @") {
                                        native function " + MemberName + "(" + ArgumentNames + @");
                                        return " + MemberName + "(" + ArgumentNames + @");
                                      };
                                    })();";
        #endregion
    }
}
