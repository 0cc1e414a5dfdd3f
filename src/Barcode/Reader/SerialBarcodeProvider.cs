/*
 * Shares one serial barcode reader among all subscribers. The first subscription to
 * BarcodeReceived opens the configured port and starts a background thread that assembles
 * characters into codes and pushes them through a shared subject. Disposing the last subscription
 * clears _port, which tells that thread to stop and close the port. A lock keeps the subscriber
 * count and the port opening consistent.
 */
using System;
using System.IO.Ports;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using Kiwi.Platform.Common.Utils;
using Kiwi.Platform.Configuration.Settings;

namespace Kiwi.Platform.Barcode.Reader
{
    /// <summary>
    /// Codes from the barcode reader on the serial port that GlobalSettings names; a code ends at
    /// CR or LF. The port is read on a background thread from the first subscription until the last
    /// one is disposed.
    /// </summary>
    public class SerialBarcodeProvider
    {
        public static SerialBarcodeProvider Instance { get; } = new SerialBarcodeProvider();

        private readonly Subject<string> _codes = new Subject<string>();
        private readonly object _portLock = new object();
        private volatile SerialPort _port;
        private int _subscriberCount;

        public IObservable<string> BarcodeReceived { get; }

        private SerialBarcodeProvider()
        {
            BarcodeReceived = Observable.Create<string>(observer =>
            {
                lock (_portLock)
                {
                    // Only the first subscriber opens the port; if opening throws, the count is
                    // not raised.
                    if (_subscriberCount == 0)
                        OpenPort();
                    _subscriberCount++;
                }

                return new CompositeDisposable(_codes.Subscribe(observer), Disposable.Create(() =>
                {
                    lock (_portLock)
                    {
                        // Clearing _port is the stop signal: the reader thread sees it at its next
                        // loop test, within about the 500 ms read timeout, and its using block
                        // closes the port.
                        if (--_subscriberCount == 0)
                            _port = null;
                    }
                }));
            });
        }

        private void OpenPort()
        {
            var port = new SerialPort(GlobalSettings.Instance.BarcodeReaderPort) { ReadTimeout = 500 };
            port.Open();
            _port = port;
            new Thread(() => ReadCodes(port)) { IsBackground = true, Name = "Barcode Reader Thread" }.Start();
        }

        /// <summary>
        /// Reads until the port is no longer the provider's, then closes it.
        /// </summary>
        private void ReadCodes(SerialPort port)
        {
            var code = new StringBuilder();
            using (port)
            {
                Defensive.Try(() =>
                {
                    while (_port == port)
                    {
                        char c;
                        try
                        {
                            c = (char)port.ReadChar();
                        }
                        catch (TimeoutException)
                        {
                            // A timeout is the normal idle case; it only lets the loop recheck
                            // _port.
                            continue;
                        }

                        // CR and LF both end a code, and an empty code is dropped, so "AB\r\n"
                        // yields "AB" once.
                        if (c != '\r' && c != '\n')
                            code.Append(c);
                        else if (code.Length > 0)
                        {
                            // OnNext runs the subscribers on this reader thread.
                            _codes.OnNext(code.ToString());
                            code.Clear();
                        }
                    }
                });
            }
        }
    }
}
