/*
 * Keeps CEF's default request handling; no request callbacks are overridden.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.KiwiCef
{
    public class KiwiCefRequestHandler : CefRequestHandler
    {
    }
}
