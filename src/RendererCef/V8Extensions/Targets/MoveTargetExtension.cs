/*
 * Exposes kiwi.moveTarget(target, left, top, width, height) through the default ExtensionBase
 * script and passes all five positional arguments to the given handler.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.Targets
{
    [ImmutableObject(true)]
    internal class MoveTargetExtension : ExtensionBase
    {
        #region Implementation of ExtensionBase

        public override string MemberName => "moveTarget";

        public override string ArgumentNames => "target,left,top,width,height";

        #endregion



        public MoveTargetExtension(CefV8Handler handler) : base(handler) { }
    }
}
