/*
 * Uses CEF's default display handling unchanged; nothing is overridden here.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.KiwiCef
{
	public class KiwiCefDisplayHandler : CefDisplayHandler
	{
	}
}
