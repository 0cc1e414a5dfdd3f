/*
 * Exposes kiwi.destroyTarget(target) through the default ExtensionBase script; each call reaches
 * the given handler as destroyTarget with one argument.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.Targets
{
    [ImmutableObject(true)]
    internal class DestroyTargetExtension : ExtensionBase
    {
        #region Implementation of ExtensionBase

        public override string MemberName => "destroyTarget";

        public override string ArgumentNames => "target";

        #endregion

        public DestroyTargetExtension(CefV8Handler handler) : base(handler) { }
    }
}
