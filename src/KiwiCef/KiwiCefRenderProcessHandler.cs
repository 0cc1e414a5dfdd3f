using Kiwi.Platform.Cef.RendererCef.Handlers;
using Kiwi.Platform.Common.Interfaces;
using Kiwi.Platform.KiwiKiosk.PrinterStatus.Interfaces;
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.KiwiCef
{
	public class KiwiCefRenderProcessHandler : CefRenderProcessHandler
    {
    }
}
