/*
 * Names the member playMedium with parameters url, mime and options, passing the V8 handler to
 * ExtensionBase and overriding nothing else.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class PlayMediumExtension : ExtensionBase
    {
        #region Overrides of ExtensionBase

        public override string MemberName => "playMedium";

        public override string ArgumentNames => "url,mime,options";

        #endregion
        public PlayMediumExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
