/*
 * Exposes kiwi.createTarget(target) through the default ExtensionBase script; each call reaches
 * the given handler as createTarget with one argument.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.Targets
{
    [ImmutableObject(true)]
    internal class CreateTargetExtension : ExtensionBase
    {
        #region Implementation of ExtensionBase

        public override string MemberName => "createTarget";

        public override string ArgumentNames => "target";

        #endregion



        public CreateTargetExtension(CefV8Handler handler) : base(handler) { }
    }
}
