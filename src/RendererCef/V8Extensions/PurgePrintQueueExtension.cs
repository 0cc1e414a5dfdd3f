/*
 * Names the member purgePrintQueue with the single parameter printerName, passing the V8 handler
 * to ExtensionBase and overriding nothing else.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class PurgePrintQueueExtension : ExtensionBase
    {
        #region Overrides of ExtensionBase

        public override string MemberName => "purgePrintQueue";

        public override string ArgumentNames => "printerName";

        #endregion
        public PurgePrintQueueExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
