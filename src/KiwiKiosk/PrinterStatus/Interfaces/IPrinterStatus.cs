using System;

namespace Kiwi.Platform.KiwiKiosk.PrinterStatus.Interfaces
{
    /// <summary>
    /// The state of a kiosk printer's sensors, by sensor name.
    /// </summary>
    public interface IPrinterStatus
    {
        IObservable<bool> GetObservable(string sensor);
        bool GetStatus(string sensor);
        bool GetPrinterOnline();
    }
}
