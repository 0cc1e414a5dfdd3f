/*
 * Names a showDevTools member with no parameters for RemoteExtensionBase, and passes the given V8
 * handler to that base unchanged.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class ShowDevToolsExtension : RemoteExtensionBase
    {
        #region Overrides of RemoteExtensionBase

        public override string MemberName => "showDevTools";

        public override string ArgumentNames => string.Empty;

        #endregion
        public ShowDevToolsExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
