/*
 * Exposes kiwi.switchTarget(targetName) through the default ExtensionBase script; each call
 * reaches the given handler as switchTarget with one argument.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.Targets
{
    [ImmutableObject(true)]
    internal class SwitchTargetExtension : ExtensionBase
    {
        #region Implementation of ExtensionBase

        public override string MemberName => "switchTarget";

        public override string ArgumentNames => "targetName";

        #endregion

        public SwitchTargetExtension(CefV8Handler handler) : base(handler) { }
    }
}
