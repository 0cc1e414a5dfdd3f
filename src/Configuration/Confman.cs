/*
 * Maps a KnownFolder to a subfolder of the program's base directory named like the enum value,
 * optionally with a file name appended.
 */
using System;
using System.IO;
using Kiwi.Platform.Configuration.Enums.Paths;

namespace Kiwi.Platform.Configuration
{
    public static class Confman
    {
        /// <summary>
        /// The platform's known folders, under the program's folder.
        /// </summary>
        public static class PathDirectory
        {
            public static string GetFolderPath(KnownFolder folder, string fileName = null)
            {
                // Empty parts are ignored by Path.Combine, so a null file name yields the folder
                // path itself.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder.ToString(), fileName ?? string.Empty);
            }
        }
    }
}
