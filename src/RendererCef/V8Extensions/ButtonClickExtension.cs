/*
 * Names a buttonClick member with one parameter, buttonName, for RemoteExtensionBase, and passes
 * the given V8 handler to that base unchanged.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class ButtonClickExtension : RemoteExtensionBase
    {
        #region Implementation of ExtensionBase

        public override string MemberName => "buttonClick";

        public override string ArgumentNames => "buttonName";

        #endregion


        public ButtonClickExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
