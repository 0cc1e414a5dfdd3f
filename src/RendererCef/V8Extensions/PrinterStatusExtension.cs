/*
 * Exposes kiwi.printerStatus(sensor) through the default ExtensionBase script; each call reaches
 * the given handler as printerStatus with the single sensor argument.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class PrinterStatusExtension : ExtensionBase
    {
        #region Overrides of ExtensionBase

        public override string MemberName => "printerStatus";

        public override string ArgumentNames => "sensor";

        #endregion
        public PrinterStatusExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
