/*
 * Turns every INiceLogger call into one Write that builds the entry and flushes it at once; the
 * exception overloads log the exception's ToString, which includes the stack trace and so spans
 * several lines.
 */
using System;
using System.IO;

namespace Kiwi.Platform.Common.Interfaces
{
    /// <summary>
    /// Writes each entry as one line: level, sender and text, separated by tabs.
    /// </summary>
    public class NiceLogger : INiceLogger
    {
        #region Private Fields

        private readonly TextWriter _writer;

        #endregion

        #region Constructor

        public NiceLogger(TextWriter writer)
        {
            // The synchronized wrapper lets several threads log at once without their calls
            // interleaving on the writer.
            _writer = TextWriter.Synchronized(writer);
        }

        #endregion

        #region Implementation of INiceLogger

        public void Debug(object sender, string message) => Write("DEBUG", sender, message);

        public void Info(object sender, string message) => Write("INFO", sender, message);

        public void Warning(object sender, string message) => Write("WARNING", sender, message);

        public void Warning(object sender, Exception exception) => Write("WARNING", sender, exception.ToString());

        public void Error(object sender, string message) => Write("ERROR", sender, message);

        public void Error(object sender, Exception exception) => Write("ERROR", sender, exception.ToString());

        #endregion

        private void Write(string level, object sender, string message)
        {
            // A Type sender is named by itself, anything else by its runtime type, and null leaves
            // the field empty: Info(typeof(Program), "x") writes INFO, Program and x separated by
            // tabs.
            _writer.WriteLine(level + "\t" + ((sender as Type) ?? sender?.GetType())?.Name + "\t" + message);
            _writer.Flush();
        }
    }
}
