/*
 * Gives page script kiwi.createLog(filename), which returns an object whose writeLine(line) calls
 * the native writeLine with the line and the stored file name. LogLineHandler converts the first
 * argument to text and picks a destination for each call. A missing or blank file name sends the
 * line to the host logger at Info level through NiceLoggerAdapter. Any other name goes to a new
 * LineLogger for that file, which is disposed right after the write. Errors are logged at Error
 * level and given back to the page as exceptions.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using Kiwi.Platform.Common.Interfaces;
using Xilium.CefGlue;


namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.LogExtension
{
    [ImmutableObject(true)]
    internal class LogExtension : IV8Extension
    {
        #region Implementation of Extension

        public string Name => "Ext_logLine";

        public CefV8Handler Handler { get; }
        /// <summary>
        /// kiwi.createLog() with no name stores undefined, which the handler treats as no file
        /// name, so those lines go to the host logger.
        /// </summary>
        public string Javascript { get; } =
            @"var kiwi;
                                    if (!kiwi) kiwi = {};
                                    (function() {
                                        function Log(filename) {
                                            var fn = filename;
                                            this.writeLine = function(line) {
                                                native function writeLine(line, fn);
                                                return writeLine(line, fn);
                                            };
                                        };

                                        kiwi.createLog = function(filename) {
                                            return new Log(filename);
                                        };
                                    })();";
        #endregion

        public LogExtension(INiceLogger logger)
        {
            // The handler is built here and shares the host logger, which it uses for both error
            // reports and lines that have no file name.
            Handler = new LogLineHandler(logger);
        }

        internal class LogLineHandler : CefV8Handler
        {
            private readonly INiceLogger _logger;
            public LogLineHandler(INiceLogger logger)
            {
                _logger = logger;
            }

            /// <summary>
            /// Converts the value into the text that gets logged: true becomes "True", 1.5 becomes
            /// "1.5" under the invariant culture, dates use the invariant "MM/dd/yyyy HH:mm:ss"
            /// form, and null or undefined become an empty string. Objects, arrays and functions
            /// throw.
            /// </summary>
            private static string GetString(CefV8Value arg)
            {
                string argAsString;
                if (arg.IsString)
                {
                    argAsString = arg.GetStringValue();
                }
                else if (arg.IsBool)
                {
                    argAsString = arg.GetBoolValue().ToString();
                }
                else if (arg.IsDate)
                {
                    argAsString = arg.GetDateValue().ToString(CultureInfo.InvariantCulture);
                }
                else if (arg.IsDouble)
                {
                    argAsString = arg.GetDoubleValue().ToString(CultureInfo.InvariantCulture);
                }
                else if (arg.IsInt)
                {
                    argAsString = arg.GetIntValue().ToString();
                }
                else if (arg.IsUInt)
                {
                    argAsString = arg.GetUIntValue().ToString();
                }
                else if (arg.IsUndefined || arg.IsNull)
                {
                    argAsString = string.Empty;
                }
                else
                {
                    throw new ArgumentException("Bad argument type!");
                }
                return argAsString;
            }

            protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
            {
                // The result is set before the try so that both the success path and the error
                // path leave it assigned.
                returnValue = CefV8Value.CreateUndefined();
                try
                {
                    string filename = null;
                    string lineAsString;


                    if (!arguments.Any())
                    {
                        throw new ArgumentException("No argument given.");
                    }

                    lineAsString = GetString(arguments[0]);

                    // Only undefined counts as "no file"; a null or a number in the second
                    // argument fails with "Wrong filename.".
                    if (arguments.Length > 1 && !arguments[1].IsUndefined)
                    {
                        if (!arguments[1].IsString)
                        {
                            throw new ArgumentException("Wrong filename.");
                        }
                        filename = arguments[1].GetStringValue();
                    }

                    // A new destination is created for each line. LineLogger is disposed, which
                    // closes its mutex handle, while the adapter is not disposable and the cast
                    // skips it.
                    var logger = LookupLogger(filename);
                    logger.WriteLine(lineAsString);
                    (logger as IDisposable)?.Dispose();
                    exception = null;
                    return true;
                }
                catch (Exception ex)
                {
                    _logger?.Error(this, ex);
                    exception = ex.Message;
                    // Returning true with exception set makes CEF throw the message in the page;
                    // bad names rejected by the LineLogger constructor reach the page this way.
                    return true;
                }
            }

            private ILineLogger LookupLogger(string filename)
            {
                // Whitespace-only names such as "  " also go to the host logger instead of a file.
                if (string.IsNullOrWhiteSpace(filename))
                {
                    return new NiceLoggerAdapter(_logger);
                }

                return new LineLogger(filename);
            }
        }

        /// <summary>
        /// Lets host-logger output go through the same ILineLogger call as file output, writing
        /// each line at Info level with LogExtension as the source.
        /// </summary>
        private class NiceLoggerAdapter : ILineLogger
        {
            private readonly INiceLogger _logger;

            public NiceLoggerAdapter(INiceLogger logger)
            {
                _logger = logger;
            }

            public void WriteLine(string line)
            {
                _logger.Info(typeof(LogExtension), line);
            }
        }
    }
}
