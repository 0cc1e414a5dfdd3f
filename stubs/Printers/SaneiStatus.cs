// Stand-in for the SANEI printer's status module: see StatusFilePrinter and README.md.
namespace Kiwi.Platform.KiwiKiosk.PrinterStatus.Sanei
{
    public class SaneiStatus : StatusFilePrinter
    {
        private SaneiStatus(string statusFile) : base(statusFile) { }

        public static SaneiStatus Create(string printerName)
        {
            var statusFile = FindStatusFile(printerName);
            return statusFile == null ? null : new SaneiStatus(statusFile);
        }
    }
}
