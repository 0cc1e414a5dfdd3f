/*
 * Exposes kiwi.switchContent(target) through the default ExtensionBase script. Its Obsolete
 * attribute names kiwi.switchTarget, whose parameter is called targetName; both take one
 * positional argument.
 */
using System;
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.Targets
{
    [ImmutableObject(true)]
    [Obsolete("Nahrazeno volanim kiwi.switchTarget")]
    internal class SwitchContentExtension : ExtensionBase
    {
        #region Implementation of ExtensionBase

        public override string MemberName => "switchContent";

        public override string ArgumentNames => "target";

        #endregion



        public SwitchContentExtension(CefV8Handler handler) : base(handler) { }
    }
}
