/*
 * Cancels queued print jobs when page script asks for it. The work runs on a background task, so
 * the page always gets true at once, whatever the outcome. With no argument, or with an empty
 * first argument, it targets the default printer; otherwise it targets each installed printer
 * whose name contains the given text. Failures on a printer are logged and never reach the page.
 */
using System;
using System.Threading.Tasks;
using System.Drawing.Printing;
using System.Printing;
using Xilium.CefGlue;
using Kiwi.Platform.Common.Interfaces;


namespace Kiwi.Platform.Cef.RendererCef.Handlers
{
    internal class PurgePrintQueueV8Handler : CefV8Handler
    {
        private readonly INiceLogger _logger;

        public PurgePrintQueueV8Handler(INiceLogger logger)
        {
            _logger = logger;
        }

        protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
        {
            // The V8 value is read here on the calling thread, because a CefV8Value may be used
            // only on the thread that created it; the task captures only the resulting string.
            var printerSubstring = arguments.Length > 0 ? arguments[0]?.GetStringValue() : null;
            Task.Factory.StartNew(() =>
            {
                if (arguments.Length < 1)
                {
                    PurgePrintQueueDefault();
                    return;
                }

                // The match is a case-sensitive Contains, so "HP" matches "HP LaserJet" and
                // "Office HP" but not "hp Color".
                if (!string.IsNullOrEmpty(printerSubstring))
                {
                    PurgeSelectedPrintQueue(printerSubstring);
                    return;
                }

                // if arg is empty
                PurgePrintQueueDefault();
            });

            exception = null;
            returnValue = CefV8Value.CreateBool(true);
            return true;
        }

        private void PurgePrintQueueDefault()
        {
            // A newly created PrinterSettings starts out naming the system default printer.
            var defaultPrinter = new PrinterSettings();
            PurgePrintQueue(defaultPrinter.PrinterName);
        }

        private void PurgeSelectedPrintQueue(string printerSubstring)
        {
            foreach (string printerName in PrinterSettings.InstalledPrinters)
            {
                if (printerName.Contains(printerSubstring))
                {
                    PurgePrintQueue(printerName);
                }
            }
        }

        private void PurgePrintQueue(string printerName)
        {
            // The try surrounds the whole loop, so the first job that fails to cancel stops the
            // remaining jobs on this printer. Other printers still get their own attempt, because
            // each one comes through a separate call.
            try
            {
                using (var printServer = new PrintServer())
                {
                    using (var printQueue = new PrintQueue(printServer, printerName, PrintSystemDesiredAccess.UsePrinter))
                    {
                        using (var printJobs = printQueue.GetPrintJobInfoCollection())
                        {
                            foreach (PrintSystemJobInfo printJob in printJobs)
                            {
                                printJob.Cancel();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warning(this, $"Nepodarilo se smazat tiskovou frontu. Exception: {ex}");
            }
        }
    }
}
