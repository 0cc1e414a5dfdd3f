/*
 * Exposes kiwi.hideKeyboard() through the default ExtensionBase script; the empty ArgumentNames
 * gives both the wrapper and the native call an empty parameter list.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class HideKeyboardExtension : ExtensionBase
    {
        #region Implementation of ExtensionBase

        public override string MemberName => "hideKeyboard";

        public override string ArgumentNames => string.Empty;

        #endregion


        public HideKeyboardExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
