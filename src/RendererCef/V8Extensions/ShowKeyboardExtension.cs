/*
 * Exposes kiwi.showKeyboard() with no parameters through the default ExtensionBase script; each
 * call reaches the given handler as showKeyboard.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class ShowKeyboardExtension : ExtensionBase
    {
        #region Overrides of ExtensionBase

        public override string MemberName => "showKeyboard";

        public override string ArgumentNames => string.Empty;

        #endregion
        public ShowKeyboardExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
