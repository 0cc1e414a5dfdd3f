/*
 * Picks the newest Pepper Flash DLL by reading a version out of each matching file name and
 * ordering by it.
 */
using System;
using System.IO;
using System.Linq;

namespace Kiwi.Platform.Cef.KiwiCef
{
    public static class FlashUtils
    {
        /// <summary>
        /// The newest Pepper Flash plug-in installed in the system folder (Macromed\Flash, files
        /// named like pepflashplayer64_32_0_0_465.dll), or null when there is none.
        /// </summary>
        public static FlashVersion GetNewest()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "Macromed", "Flash");
            if (!Directory.Exists(folder))
                return null;

            // The pattern needs an underscore, so a file without a version part is never listed.
            return Directory.GetFiles(folder, "pepflashplayer*_*.dll")
                .Select(path =>
                {
                    var name = Path.GetFileNameWithoutExtension(path);
                    return Version.TryParse(name.Substring(name.IndexOf('_') + 1).Replace('_', '.'), out var version) ? new FlashVersion(path, version) : null;
                })
                .Where(flash => flash != null)
                .OrderByDescending(flash => flash.Version)
                .FirstOrDefault();
        }

        public class FlashVersion
        {
            public FlashVersion(string path, Version version)
            {
                Path = path;
                Version = version;
            }

            public string Path { get; }
            public Version Version { get; }
        }
    }
}
