/*
 * Writes a string from page script to a serial port, then reports true on success or false with an
 * exception message. The positional arguments are message, port name, baud rate, parity name, data
 * bits and stop-bits name; when left out they default to 9600, None, 8 and One. A missing port
 * name falls back to the lowest-numbered COM port found on the machine. The port is opened,
 * written to and closed within one call, so nothing stays open between calls.
 */
using System;
using System.IO.Ports;
using System.Linq;
using Kiwi.Platform.Common.Interfaces;
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.Handlers
{
    internal class ComPortV8Handler : CefV8Handler
    {
        private readonly INiceLogger _logger;

        public ComPortV8Handler(INiceLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Example: ports COM10, COM3 and LPT1 give the numbers 10 and 3, and the lowest is
        /// returned as "COM3". A suffix that cannot be parsed stays at -1 and is filtered out along
        /// with 0. Min over an empty int? sequence yields null, so the method returns null when no
        /// names qualify.
        /// </summary>
        private static string AutoSelectPort(INiceLogger logger)
        {
            string[] portNames = SerialPort.GetPortNames();
            if (portNames.Length == 0)
            {
                return null;
            }

            logger.Debug(typeof(ComPortV8Handler), "Picking the lowest COM port from: " + string.Join(", ", portNames));
            int? port = portNames
                .Where(portName => portName.StartsWith("COM"))
                .Select(portName => portName.Substring(3))
                .Select(portNoStr =>
                {
                    int no = -1;
                    int.TryParse(portNoStr, out no);
                    return no;
                })
                .Where(no => no > 0)
                .Select(no => (int?)no)
                .Min();

            return port == null ? null : $"COM{port}";
        }

        #region Overrides of V8Handler

        protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue,
                                        out string exception)
        {
            try
            {
                string port;
                int speed = 9600;
                Parity parity = Parity.None;
                int databits = 8;
                StopBits stopBits = StopBits.One;

                // A call with no arguments fails here before any port is looked up.
                if (arguments.Length == 0)
                {
                    exception = "No message specified";
                    returnValue = CefV8Value.CreateBool(false);
                    return true;
                }
                string message = arguments[0].GetStringValue();

                if (arguments.Length > 1 && arguments[1].IsString)
                {
                    port = arguments[1].GetStringValue();
                }
                else
                {
                    port = AutoSelectPort(_logger);
                }

                // The speed is taken only when the value is a V8 integer; a fractional number
                // leaves it at 9600.
                if (arguments.Length > 2 && arguments[2].IsInt)
                {
                    speed = arguments[2].GetIntValue();
                }

                if (arguments.Length > 3 && arguments[3].IsString)
                {
                    // The name is matched case-insensitively. An unknown name sets parity to
                    // default(Parity), which is None, the same as the starting value.
                    Enum.TryParse(arguments[3].GetStringValue(), true, out parity);
                }

                if (arguments.Length > 4 && arguments[4].IsInt)
                {
                    databits = arguments[4].GetIntValue();
                }

                if (arguments.Length > 5 && arguments[5].IsString)
                {
                    // An unknown name sets stopBits to default(StopBits), which is StopBits.None
                    // rather than the One assigned above, because TryParse writes the default
                    // value when it fails.
                    Enum.TryParse(arguments[5].GetStringValue(), true, out stopBits);
                }

                // This check runs after all arguments are read, so it catches both a missing
                // auto-selected port and a port argument that is not a string when no COM port
                // exists.
                if (port == null)
                {
                    _logger.Warning(this, "There was no usable COM port found. Unable to write message.");
                    returnValue = CefV8Value.CreateBool(false);
                    exception = "There was no usable COM port found. Unable to write message.";
                    return true;
                }

                _logger.Debug(this, $"Writing message '{message}' to {port} ({speed}, {parity}, {databits}, {stopBits})");
                using (var serialPort = new SerialPort(port, speed, parity, databits, stopBits))
                {
                    serialPort.Open();
                    serialPort.Write(message);
                    serialPort.Close();
                }
                returnValue = CefV8Value.CreateBool(true);
                exception = null;
                return true;
            }
            catch (Exception ex)
            {
                // Failures such as a busy port, an unknown port name or settings the port rejects
                // are logged as warnings and given back to the page as an exception with a false
                // result.
                _logger.Warning(this, ex);
                exception = ex.Message;
                returnValue = CefV8Value.CreateBool(false);
                return true;
            }
        }

        #endregion
    }
}
