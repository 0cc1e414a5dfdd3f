/*
 * Builds the extension script for a subclass's member as an async function on the global kiwi
 * object, creating that object if it is missing. Calls from the page therefore return a Promise
 * for the native handler's result.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.AsyncExtensions
{
    internal abstract class AsyncExtensionBase : ExtensionBase
    {
        #region Overrides of ExtensionBase

        /// <summary>
        /// A null ArgumentNames concatenates as empty, so getApiVersion yields "kiwi.getApiVersion
        /// = async function() { native function getApiVersion(); return getApiVersion(); }".
        /// </summary>
        public override string Javascript =>
                @"var kiwi;
                                    if (!kiwi){
                                        kiwi = {};
                                    }
                                    kiwi." + MemberName + @" = async function(" + ArgumentNames + @") {
                                      native function " + MemberName + @"(" + ArgumentNames + @");
                                      return " + MemberName + @"(" + ArgumentNames + @");
                                    };";

        #endregion

        protected AsyncExtensionBase(CefV8Handler handler) : base(handler) { }
    }
}
