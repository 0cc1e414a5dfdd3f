/*
 * Names a printPage member with one url parameter for RemoteExtensionBase, and passes the given V8
 * handler to that base unchanged.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class PrintPageExtension : RemoteExtensionBase
    {
        #region Overrides of RemoteExtensionBase

        public override string MemberName => "printPage";

        public override string ArgumentNames => "url";

        #endregion
        public PrintPageExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
