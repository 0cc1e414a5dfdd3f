/*
 * Exposes kiwi.getApiVersion as an async function with no parameters; ArgumentNames is never
 * assigned, so it stays null and concatenates as an empty list.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.AsyncExtensions
{
    internal class GetApiVersionExtension: AsyncExtensionBase
    {
        public GetApiVersionExtension(CefV8Handler handler) : base(handler) { }

        #region Overrides of ExtensionBase

        public override string MemberName => "getApiVersion";

        public override string ArgumentNames { get; }


        #endregion
    }
}
