using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    /// <summary>
    /// An extension that a page can also call in other browsers: kiwi.NAMERemote(targetIdentity, ...)
    /// sends NAMERemote, which the browser process hands to the browsers whose identity matches.
    /// </summary>
    internal abstract class RemoteExtensionBase : ExtensionBase
    {
        internal RemoteExtensionBase(CefV8Handler handler)
            : base(handler)
        { }

        private string RemoteArgumentNames => string.IsNullOrEmpty(ArgumentNames) ? "targetIdentity" : "targetIdentity," + ArgumentNames;

        public override string Javascript
            => base.Javascript + @"
                                    (function() {
                                      kiwi." + MemberName + "Remote = function(" + RemoteArgumentNames + @") {
                                        native function " + MemberName + "Remote(" + RemoteArgumentNames + @");
                                        return " + MemberName + "Remote(" + RemoteArgumentNames + @");
                                      };
                                    })();";
    }
}
