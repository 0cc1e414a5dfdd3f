/*
 * Exposes kiwi.hdmiSwitch(port) through the default ExtensionBase script; the given handler
 * receives each call as hdmiSwitch with the one port argument.
 */
using System.ComponentModel;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    [ImmutableObject(true)]
    internal class HdmiSwitchExtension : ExtensionBase
    {
        #region Implementation of ExtensionBase

        public override string MemberName => "hdmiSwitch";
        public override string ArgumentNames => "port";
        #endregion


        public HdmiSwitchExtension(CefV8Handler handler)
            : base(handler)
        { }
    }
}
