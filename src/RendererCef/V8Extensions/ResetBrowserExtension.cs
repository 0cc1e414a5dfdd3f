/*
 * Names a resetBrowser member with no parameters for RemoteExtensionBase, and passes the given V8
 * handler to that base unchanged.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class ResetBrowserExtension : RemoteExtensionBase
    {
        #region Overrides of RemoteExtensionBase

        public override string MemberName => "resetBrowser";

        public override string ArgumentNames => string.Empty;

        #endregion
        public ResetBrowserExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
