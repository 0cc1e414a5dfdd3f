/*
 * Names the member comPort with parameters message, port, speed, parity, dataBits and stopBits,
 * passing the V8 handler to ExtensionBase and overriding nothing else.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class ComPortExtension : ExtensionBase
    {
        #region Overrides of ExtensionBase

        public override string MemberName => "comPort";

        public override string ArgumentNames => "message,port,speed,parity,dataBits,stopBits";

        #endregion
        public ComPortExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
