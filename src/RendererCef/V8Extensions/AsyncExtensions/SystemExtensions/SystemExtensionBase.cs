/*
 * Builds the extension script like the async base, but places the member under kiwi.system and
 * creates kiwi and kiwi.system when they are missing. Each call returns a Promise for the native
 * handler's result.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.AsyncExtensions.SystemExtensions
{
    internal abstract class SystemExtensionBase : ExtensionBase
    {
        #region Overrides of ExtensionBase

        /// <summary>
        /// For getIdleTime this yields "kiwi.system.getIdleTime = async function() { native
        /// function getIdleTime(); return getIdleTime(); }", and an existing kiwi.system object is
        /// kept.
        /// </summary>
        public override string Javascript =>
                @"var kiwi;
                                    if (!kiwi){
                                        kiwi = {};
                                    }
                                    if(!kiwi.system)
                                        kiwi.system = {};
                                    
                                    kiwi.system." + MemberName + @" = async function(" + ArgumentNames + @") {
                                      native function " + MemberName + @"(" + ArgumentNames + @");
                                      return " + MemberName + @"(" + ArgumentNames + @");
                                    };";

        #endregion

        protected SystemExtensionBase(CefV8Handler handler) : base(handler) { }
    }
}
