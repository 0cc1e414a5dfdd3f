/*
 * Whenever a browser gets focus, its host is told to take keyboard focus as well.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.KiwiCef
{
	public class KiwiCefFocusHandler : CefFocusHandler
	{
		protected override void OnGotFocus(CefBrowser browser)
		{
			browser.GetHost().SetFocus(true);

			base.OnGotFocus(browser);
		}
	}
}
