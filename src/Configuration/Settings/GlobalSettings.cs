/*
 * Properties absent from the file keep their defaults, false or null; names are matched
 * case-sensitively to public writable properties.
 */
using System;
using System.Globalization;
using System.IO;
using Kiwi.Platform.Configuration.Enums.Paths;

namespace Kiwi.Platform.Configuration.Settings
{
    /// <summary>
    /// The platform's settings, read once from the lines "Name=value" of GlobalSettings.ini in the
    /// Config folder when there is one.
    /// </summary>
    public class GlobalSettings
    {
        private const string FILE_NAME = "GlobalSettings.ini";

        /// <summary>
        /// Read once; later edits to the file are not seen, while setters change the one shared
        /// instance.
        /// </summary>
        public static GlobalSettings Instance { get; } = Load(Confman.PathDirectory.GetFolderPath(KnownFolder.Config, FILE_NAME));

        public bool AllowInsecureApi { get; set; }
        public bool EnableFlash { get; set; }
        public bool EnablePdf { get; set; }
        public bool DisablePinch { get; set; }
        public bool MuteAudio { get; set; }
        public bool CefDisableGpuCompositing { get; set; }
        public bool CefDisableAcceleredVideoDecode { get; set; }
        public string BarcodeReaderPort { get; set; }

        private static GlobalSettings Load(string path)
        {
            var settings = new GlobalSettings();
            if (!File.Exists(path))
                return settings;

            foreach (var line in File.ReadAllLines(path))
            {
                // Splitting at the first '=' only keeps later ones in the value:
                // BarcodeReaderPort=a=b gives a=b; a line with no '=' is skipped.
                var nameAndValue = line.Split(new[] { '=' }, 2);
                var property = typeof(GlobalSettings).GetProperty(nameAndValue[0].Trim());
                // A value that does not convert, such as yes for a bool, throws, and because Load
                // runs in a static initializer, Instance then fails with
                // TypeInitializationException.
                if (nameAndValue.Length == 2 && property != null && property.CanWrite)
                    property.SetValue(settings, Convert.ChangeType(nameAndValue[1].Trim(), property.PropertyType, CultureInfo.InvariantCulture));
            }

            return settings;
        }
    }
}
