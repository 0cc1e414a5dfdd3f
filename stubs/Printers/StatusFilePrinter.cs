// Stand-in for the kiosk printers' status modules (the CUSTOM and SANEI devices and their vendor
// status libraries): the sensor states are read from the text file "<printer name>.status" in the
// working directory, one "sensor=true|false" a line; see README.md.
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Kiwi.Platform.KiwiKiosk.PrinterStatus.Interfaces;

namespace Kiwi.Platform.KiwiKiosk.PrinterStatus
{
    public abstract class StatusFilePrinter : IPrinterStatus
    {
        private readonly string _statusFile;

        protected StatusFilePrinter(string statusFile)
        {
            _statusFile = statusFile;
        }

        /// <summary>The status file of the printer, or null when the printer is not there.</summary>
        protected static string FindStatusFile(string printerName)
        {
            return File.Exists(printerName + ".status") ? printerName + ".status" : null;
        }

        public IObservable<bool> GetObservable(string sensor)
        {
            return Observable.Interval(TimeSpan.FromSeconds(1)).Select(_ => GetStatus(sensor)).StartWith(GetStatus(sensor)).DistinctUntilChanged();
        }

        public bool GetStatus(string sensor)
        {
            return File.Exists(_statusFile) && File.ReadAllLines(_statusFile)
                .Select(line => line.Split('='))
                .Any(pair => pair.Length == 2 && pair[0].Trim() == sensor && bool.TryParse(pair[1].Trim(), out var state) && state);
        }

        public bool GetPrinterOnline() => GetStatus("printerOnline");
    }
}
