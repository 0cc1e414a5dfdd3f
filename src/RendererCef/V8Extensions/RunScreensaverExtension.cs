/*
 * Exposes kiwi.runScreensaver() with no parameters through the default ExtensionBase script, so
 * each call reaches the given handler with no arguments.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class RunScreensaverExtension : ExtensionBase
    {
        #region Overrides of ExtensionBase

        public override string MemberName => "runScreensaver";

        public override string ArgumentNames => string.Empty;

        #endregion
        public RunScreensaverExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
