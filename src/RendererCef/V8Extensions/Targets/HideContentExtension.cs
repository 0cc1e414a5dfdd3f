/*
 * Exposes kiwi.hideContent(target) through the default ExtensionBase script; its Obsolete
 * attribute names kiwi.hideTarget, which takes the same single target argument.
 */
using System;
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.Targets
{
    [ImmutableObject(true)]
    [Obsolete("Nahrazeno volanim kiwi.hideTarget")]
    internal class HideContentExtension : ExtensionBase
    {
        public override string MemberName => "hideContent";

        public override string ArgumentNames => "target";

        public HideContentExtension(CefV8Handler handler) : base(handler) { }
    }
}
