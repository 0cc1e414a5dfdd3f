/*
 * Suppresses right-click menus by emptying the menu model before Chromium shows it, so no menu
 * items are offered.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.KiwiCef
{
    public class KiwiCefContextMenuHandler : CefContextMenuHandler
    {
        protected override void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state,
            CefMenuModel model)
        {
            // Clear context menu
            model.Clear();
            model.Dispose();
        }
    }
}
