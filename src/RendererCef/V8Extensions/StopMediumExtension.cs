/*
 * Names the member stopMedium with the single parameter referenceId, passing the V8 handler to
 * ExtensionBase and overriding nothing else.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class StopMediumExtension : ExtensionBase
    {
        #region Overrides of ExtensionBase

        public override string MemberName => "stopMedium";

        public override string ArgumentNames => "referenceId";

        #endregion
        public StopMediumExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
