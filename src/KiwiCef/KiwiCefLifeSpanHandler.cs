/*
 * Tracks browser closing and sizes popups for the screen's scaling. On close, the owning
 * KiwiCefWebBrowser is marked as closed before the base cleanup runs. Popups have their requested
 * size multiplied by a scale factor read from the desktop device context through gdi32.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Kiwi.Platform.Common.Interfaces;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

namespace Kiwi.Platform.Cef.KiwiCef
{
    internal class KiwiCefLifeSpanHandler : CefWebLifeSpanHandler
    {
		#region Internal Buffers

		private readonly KiwiCefWebBrowser _core;
		private readonly INiceLogger _logger;

		#endregion

		#region External functions

		[DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

		#endregion

		#region Supporting classes

		enum DeviceCap
		{
			Horzres = 8,
			Vertres = 10,
			Desktopvertres = 117,
			Desktophorzres = 118,

			/// <summary>
			/// Logical pixels inch in Y
			/// </summary>
			Logpixelsy = 90
		}

		#endregion

		#region Constructors

		public KiwiCefLifeSpanHandler(KiwiCefWebBrowser core, INiceLogger logger)
            : base(core)
        {
            _core = core;
			_logger = logger;
		}

		#endregion

		#region Handler methods

		protected override void OnBeforeClose(CefBrowser browser)
        {
            // This is set first, so the browser counts as closed even when the base cleanup
            // throws; such an exception is logged and swallowed.
            _core.IsClosed = true;
			try
			{
				base.OnBeforeClose(browser);
			}
			catch (Exception ex)
			{
				_logger?.Error(this, "Nepodarilo se vykonat operaci OnBeforeClose. Exception: " + ex.Message);
			}
        }

        protected override bool OnBeforePopup(CefBrowser browser, CefFrame frame, string targetUrl, string targetFrameName, CefWindowOpenDisposition targetDisposition, bool userGesture, CefPopupFeatures popupFeatures, CefWindowInfo windowInfo, ref CefClient client, CefBrowserSettings settings, ref bool noJavascriptAccess)
        {
            var dpi = GetScreenDpi();

            // Example: an 800×600 popup on a display with factor 1.5 is created at 1200×900. With
            // factor 0, the requested size is kept.
            if (dpi != 0)
            {
                windowInfo.Width = (int)(windowInfo.Width * dpi);
                windowInfo.Height = (int)(windowInfo.Height * dpi);
            }

            return base.OnBeforePopup(browser, frame, targetUrl, targetFrameName, targetDisposition, userGesture, popupFeatures, windowInfo, ref client, settings, ref noJavascriptAccess);
		}

		/// <summary>
		/// The factor is the logical DPI divided by 96, the Windows baseline, so 144 dpi gives 1.5.
		/// When that result is 1 but the desktop's physical height exceeds its logical height, for
		/// example 2160/1440 = 1.5, the height ratio is returned instead.
		/// </summary>
		private static double GetScreenDpi()
		{
            double ScreenScalingFactor;
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                IntPtr desktop = g.GetHdc();
                ScreenScalingFactor = GetDeviceCaps(desktop, (int)DeviceCap.Logpixelsy) / 96d;
                int PhysicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.Desktopvertres);
                int LogicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.Vertres);

                double ScreenHeightScalingFactor = (double)PhysicalScreenHeight / LogicalScreenHeight;

                if (ScreenScalingFactor != ScreenHeightScalingFactor && ScreenScalingFactor == 1 && ScreenHeightScalingFactor > 1)
                {
                    return ScreenHeightScalingFactor;
                }
			}

			return ScreenScalingFactor;
		}
		#endregion
	}
}
