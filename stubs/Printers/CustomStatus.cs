// Stand-in for the CUSTOM printer's status module: see StatusFilePrinter and README.md.
namespace Kiwi.Platform.KiwiKiosk.PrinterStatus.Custom
{
    public class CustomStatus : StatusFilePrinter
    {
        private CustomStatus(string statusFile) : base(statusFile) { }

        public static CustomStatus Create(string printerName)
        {
            var statusFile = FindStatusFile(printerName);
            return statusFile == null ? null : new CustomStatus(statusFile);
        }
    }
}
