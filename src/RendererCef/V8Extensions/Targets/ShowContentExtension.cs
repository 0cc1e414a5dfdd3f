/*
 * Exposes kiwi.showContent with the same five parameters as kiwi.showTarget, which its Obsolete
 * attribute names; calls reach the given handler as showContent.
 */
using System;
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.Targets
{
    [ImmutableObject(true)]
    [Obsolete("Nahrazeno volanim kiwi.showTarget")]
    internal class ShowContentExtension : ExtensionBase
    {
        public override string MemberName => "showContent";

        public override string ArgumentNames => "target,left,top,width,height";

        public ShowContentExtension(CefV8Handler handler) : base(handler) { }
    }
}
