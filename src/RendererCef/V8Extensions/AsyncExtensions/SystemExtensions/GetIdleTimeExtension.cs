/*
 * Exposes kiwi.system.getIdleTime as an async function with no parameters; ArgumentNames is never
 * assigned, stays null, and concatenates as an empty list.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.AsyncExtensions.SystemExtensions
{
    internal class GetIdleTimeExtension: SystemExtensionBase
    {
        public GetIdleTimeExtension(CefV8Handler handler) : base(handler) { }
        #region Overrides of ExtensionBase

        public override string MemberName => "getIdleTime";

        public override string ArgumentNames { get; }

        #endregion
    }
}
