/*
 * Visits cookies without deleting any, and returns true so the enumeration goes on through every
 * cookie.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.KiwiCef
{
	public class KiwiCefCookieVisitor : CefCookieVisitor
	{
		protected override bool Visit(CefCookie cookie, int count, int total, out bool delete)
		{
			delete = false;
			return true;
		}
	}
}
