/*
 * Appends text lines to a named file in the Logs folder and uses a named mutex per file name to
 * keep writers in separate processes from overlapping. The constructor allows only letters,
 * digits, underscore, hyphen and dot in the name, tries to create the folder, and opens the mutex.
 * Each WriteLine call opens the file, appends one line and closes it, all while holding the mutex.
 * Dispose closes only the mutex handle.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Kiwi.Platform.Common.Utils;
using Kiwi.Platform.Configuration;
using Kiwi.Platform.Configuration.Enums.Paths;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.LogExtension
{
    internal class LineLogger : ILineLogger, IDisposable
    {
        #region Private Fields

        private readonly string _filename;
        private readonly Mutex _mutex;

        /// <summary>
        /// "app.log" and "my-log_1.txt" pass, while "logs/app.log" and "a b.log" are rejected,
        /// because slashes and spaces are outside the allowed set.
        /// </summary>
        private static readonly Regex FILENAME_REGEX = new Regex(@"^[a-zA-Z0-9_\-\.]+$");
        #endregion

        #region Constructor

        public LineLogger(string filename)
        {
            if (!FILENAME_REGEX.IsMatch(filename))
            {
                throw new ArgumentException("Filename not allowed!");
            }

            Defensive.Try(() => Directory.CreateDirectory(Confman.PathDirectory.GetFolderPath(KnownFolder.Logs)));

            _filename = Confman.PathDirectory.GetFolderPath(KnownFolder.Logs, filename);
            // The mutex name is a fixed prefix plus the file name, so every LineLogger for the
            // same name, in any process, waits on the same mutex.
            _mutex = new Mutex(false, $"aa87122a-775e-4f51-8411-7d4bc9a10d46_{filename}");
        }

        #endregion

        #region Implementation of ILineLogger

        public void WriteLine(string line)
        {
            _mutex.WaitOne();
            try
            {
                // FileShare.Read lets readers open the file while a line is being written. With
                // UTF-16 the writer adds a byte-order mark only when the file starts empty,
                // because appending starts at the end of existing data.
                using (var fs = new FileStream(_filename, FileMode.Append, FileAccess.Write, FileShare.Read))
                using (var sw = new StreamWriter(fs, Encoding.Unicode))
                {
                    sw.WriteLine(line);
                }
            }
            finally
            {
                // Releasing in finally means a failed write still frees the mutex for the next
                // writer.
                _mutex.ReleaseMutex();
            }
        }

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            _mutex.Dispose();
        }

        #endregion
    }
}
