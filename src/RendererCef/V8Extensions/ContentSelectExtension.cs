/*
 * Exposes kiwi.contentSelect with six positional parameters, x, y, z, a, b and c, through the
 * default ExtensionBase script, and sends each call to the given handler.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class ContentSelectExtension : ExtensionBase
    {
        #region Implementation of ExtensionBase

        public override string MemberName => "contentSelect";

        public override string ArgumentNames => "x,y,z,a,b,c";

        #endregion


        public ContentSelectExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
