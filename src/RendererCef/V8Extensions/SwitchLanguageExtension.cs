/*
 * Names a switchLanguage member with one language parameter for RemoteExtensionBase, and passes
 * the given V8 handler to that base unchanged.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class SwitchLanguageExtension : RemoteExtensionBase
    {
        #region Overrides of RemoteExtensionBase

        public override string MemberName => "switchLanguage";

        public override string ArgumentNames => "language";

        #endregion
        public SwitchLanguageExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
