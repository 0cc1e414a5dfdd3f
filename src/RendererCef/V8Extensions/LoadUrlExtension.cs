/*
 * Names a loadUrl member with one url parameter for RemoteExtensionBase, and passes the given V8
 * handler to that base unchanged.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class LoadUrlExtension : RemoteExtensionBase
    {
        #region Overrides of RemoteExtensionBase

        public override string MemberName => "loadUrl";

        public override string ArgumentNames => "url";

        #endregion
        public LoadUrlExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
