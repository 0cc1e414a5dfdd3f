/*
 * Answers page queries about the default printer's sensors. The status module is connected lazily
 * on the first query: the default printer's name picks a CUSTOM or SANEI module, and each of that
 * module's named observables is subscribed so every change is logged. The subscriptions are kept
 * in a list and disposed once, by Dispose or by the finalizer. Queries for an unsupported or
 * unavailable printer read false rather than failing.
 */
using Kiwi.Platform.Common.Interfaces;
using Kiwi.Platform.KiwiKiosk.PrinterStatus.Interfaces;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.Handlers
{
    /// <summary>
    ///     Class generically bound to CefV8Handler.
    /// </summary>
    internal class PrinterStatusV8Handler : CefV8Handler, IDisposable
    {
		private bool _disposed = false;
		private readonly object _disposedLock = new object();

		private readonly INiceLogger _logger;

		private IPrinterStatus _printerStatus;
		private readonly List<IDisposable> _printerDisposableList = new List<IDisposable>();

		/// <summary>
		/// A failed connection leaves the field null, so the next query tries to connect again;
		/// only a successful connection is cached.
		/// </summary>
		private IPrinterStatus PrinterStatus => _printerStatus ?? (_printerStatus = ConnectPrinter(_logger, _printerDisposableList));

        public PrinterStatusV8Handler(INiceLogger logger)
        {
            _logger = logger;
        }

        ~PrinterStatusV8Handler()
        {
            Dispose();
        }

        public void Dispose()
        {
            UnmanagePrinterStatus();
        }

        /// <summary>
        /// Disposes every subscription in the list, without touching the disposed flag or clearing
        /// the list.
        /// </summary>
        internal void UnsubscribeFromPrinterStatus()
        {
            _logger.Debug(this, "entering UnsubscribeFromPrinterStatus()");
            if (_printerDisposableList != null && _printerDisposableList.Count > 0)
            {
                _printerDisposableList.ForEach(i => { i.Dispose(); });
            }
        }

		private static IPrinterStatus ConnectPrinter(INiceLogger logger, IList<IDisposable> printerDisposableList)
		{
			logger?.Debug(typeof(PrinterStatusV8Handler), "entering ConnectPrinter()");

			IPrinterStatus printerStatus;
			var printerSettings = new PrinterSettings();

			IEnumerable<string> observablesNames;
			// The module is chosen by a case-sensitive substring test on the default printer's
			// name, and each printer family has its own set of observable names.
			if (printerSettings.PrinterName.Contains("CUSTOM"))
			{
				observablesNames = new[] { "ticketOut", "lineFeed", "formFeed", "noPaper", "nearPaperEnd", "paperJam", "printerOnline", "noCover" };
				printerStatus = Kiwi.Platform.KiwiKiosk.PrinterStatus.Custom.CustomStatus.Create(printerSettings.PrinterName);
			}
			else if (printerSettings.PrinterName.Contains("SANEI"))
			{
				observablesNames = new[] { "ticketOut", "otherErr", "offline", "noPaper", "nearPaperEnd", "paperJam", "printerOnline", "noCover" };
				printerStatus = Kiwi.Platform.KiwiKiosk.PrinterStatus.Sanei.SaneiStatus.Create(printerSettings.PrinterName);
			}
			else
			{
				logger?.Info(typeof(PrinterStatusV8Handler), "Not supported default printer.");
				return null;
			}

			if (printerStatus == null)
			{
				logger?.Info(typeof(PrinterStatusV8Handler), "Printer (" + printerSettings.PrinterName + ") Status modul creation failed.");
				return null;
			}

			// Each subscription logs the new value. The lambda captures observableName separately
			// on each iteration, so each log line names its own sensor.
			foreach (var observableName in observablesNames)
			{
				printerDisposableList.Add(printerStatus.GetObservable(observableName).Subscribe(b => { logger?.Info(typeof(PrinterStatusV8Handler), string.Format("Printer status -> {0}: {1}", observableName, b)); }));
			}

			logger?.Info(typeof(PrinterStatusV8Handler), "Printer Status modul created successfully");
			return printerStatus;
		}

		protected override bool Execute(
			string name,
            CefV8Value obj,
            CefV8Value[] arguments,
            out CefV8Value returnValue,
            out string exception)
        {
            // A call with no arguments fails before any connection attempt.
            if (arguments.Length < 1)
            {
                exception = "First argument not specified.";
                returnValue = CefV8Value.CreateUndefined();
                return false;
            }

            try
            {
                var sensor = arguments[0].GetStringValue();
                bool status;
				// printerOnline uses the module's online check, isPrinting always reads false, and
				// any other name goes to GetStatus. With no module, every sensor reads false.
				if (sensor == "printerOnline")
					status = PrinterStatus?.GetPrinterOnline() ?? false;
				else if (sensor == "isPrinting")
					status = false;
				else
					status = PrinterStatus?.GetStatus(sensor) ?? false;

                returnValue = CefV8Value.CreateBool(status);
                exception = null;
                return true;
            }
            catch (DllNotFoundException e)
            {
                // A missing native library is logged as a warning rather than an error, and the
                // script receives its message as the exception.
                _logger?.Warning(this, "V OS chybi ovladace potrebne k nacteni stavu tiskarny.");
                returnValue = CefV8Value.CreateUndefined();
                exception = e.Message;
                return false;
            }
            catch (Exception e)
            {
                _logger?.Error(this, e);
                returnValue = CefV8Value.CreateUndefined();
                exception = e.Message;
                return false;
            }
        }

        private void UnmanagePrinterStatus()
        {
			// The lock lets only the first caller, whether Dispose or the finalizer, dispose the
			// subscriptions.
			lock (_disposedLock)
			{
				// Check to see if Dispose has already been called.
				if (_disposed)
					return;

				_disposed = true;
			}

            if (_printerDisposableList != null)
            {
                foreach (var disposable in _printerDisposableList)
                    disposable.Dispose();
            }
        }
    }
}
