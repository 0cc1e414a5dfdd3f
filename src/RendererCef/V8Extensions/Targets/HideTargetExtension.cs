/*
 * Exposes kiwi.hideTarget(target) through the default ExtensionBase script; each call reaches the
 * given handler as hideTarget with one argument.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.Targets
{
    [ImmutableObject(true)]
    internal class HideTargetExtension : ExtensionBase
    {
        #region Implementation of ExtensionBase

        public override string MemberName => "hideTarget";

        public override string ArgumentNames => "target";

        #endregion



        public HideTargetExtension(CefV8Handler handler) : base(handler) { }
    }
}
