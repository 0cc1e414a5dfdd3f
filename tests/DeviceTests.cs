/*
 * Drives the page API's device calls end to end: barcode codes arriving on a serial pair, printer
 * status through the default CUPS queue and its status file, writes to a COM port, idle time and
 * print-queue purging. Each test opens a page with Pages.With, calls the API through Eval, and
 * checks either what the page answers or what reached the device end of a pair. The default
 * printer and GlobalSettings are shared by the whole system or process, and the printer test puts
 * CUSTOM_VKP80 back as default in a finally block.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Threading;
using Kiwi.Platform.Configuration.Settings;
using Xunit;

namespace Kiwi.Platform.Cef.Tests
{
    /// <summary>
    /// Needs what .ci/test sets up: the socat pairs /tmp/kiwi-barcode and /tmp/kiwi-com, the CUPS
    /// queues CUSTOM_VKP80, SANEI_SK1 and OFFICE, and the serial LD_PRELOAD library.
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// Uses text.Length as the byte count, which matches only because ASCII encoding gives one
        /// byte per character.
        /// </summary>
        private static void Write(string device, string text)
        {
            using (var stream = new FileStream(device, FileMode.Open, FileAccess.Write))
                stream.Write(Encoding.ASCII.GetBytes(text), 0, text.Length);
        }

        /// <summary>
        /// Stops reading as soon as a read equals expected, or after 50 reads 100 ms apart (about
        /// five seconds). It then reads once more and returns that value, so read runs up to 51
        /// times and the caller's assertion sees the latest value even after a timeout.
        /// </summary>
        private static string Poll(Func<string> read, string expected)
        {
            for (var i = 0; i < 50 && read() != expected; i++)
                Thread.Sleep(100);
            return read();
        }

        /// <summary>
        /// Sets the CUPS system default, which stays in place after the test process ends.
        /// </summary>
        private static void SetDefaultPrinter(string queue)
        {
            Process.Start("lpadmin", "-d " + queue).WaitForExit();
            // Mono reads the default printer again when it lists the printers.
            Assert.NotEmpty(PrinterSettings.InstalledPrinters);
        }

        [Fact]
        public void ScannedCodesReachThePageUntilOff()
        {
            // Set before the page is made and left in place after the test.
            GlobalSettings.Instance.BarcodeReaderPort = "/tmp/kiwi-barcode";
            Pages.With("var codes = []; function scanned(code) { codes.push(code); }", page =>
            {
                page.Eval("kiwi.on('barcodescanned', scanned)");
                // One code ends in CR LF and one in LF, and both must arrive as separate codes, so
                // either ending closes a code.
                Write("/tmp/kiwi-barcode-device", "123\r\n456\n");
                Assert.Equal("123,456", Poll(() => page.Eval("codes.join()").GetStringValue(), "123,456"));

                page.Eval("kiwi.off('barcodescanned', scanned)");
                // The sleeps give the off call, and then the write of 789, time to take effect. A
                // 789 that reached the page would show in codes and break the equality below.
                Thread.Sleep(1000);
                Write("/tmp/kiwi-barcode-device", "789\n");
                Thread.Sleep(1000);
                Assert.Equal("123,456", page.Eval("codes.join()").GetStringValue());
            });
        }

        [Fact]
        public void PrinterStatusFollowsTheDefaultKioskPrinter()
        {
            // With no status file, the CUSTOM queue has nothing to read, so all three queues below
            // must report offline.
            File.Delete("CUSTOM_VKP80.status");
            Pages.With("", page =>
            {
                // The sensor name is put inside single quotes in the script, so a name holding a
                // quote would break the call.
                Func<string, bool> status = sensor => page.Eval($"kiwi.printerStatus('{sensor}')").GetBoolValue();
                try
                {
                    SetDefaultPrinter("OFFICE");
                    Assert.False(status("printerOnline"));
                    SetDefaultPrinter("SANEI_SK1");
                    Assert.False(status("printerOnline"));
                    SetDefaultPrinter("CUSTOM_VKP80");
                    Assert.False(status("printerOnline"));

                    // Traced through the status reader: noPaper=true gives True and
                    // printerOnline=true gives True, while isPrinting has no line and gives False.
                    File.WriteAllText("CUSTOM_VKP80.status", "noPaper=true\nprinterOnline=true\n");
                    Assert.Equal("True True False", $"{status("noPaper")} {status("printerOnline")} {status("isPrinting")}");
                    // The rewritten file must change the next answer, so the status has to be read
                    // again on each call.
                    File.WriteAllText("CUSTOM_VKP80.status", "noPaper=false\nprinterOnline=true\n");
                    Assert.False(status("noPaper"));
                }
                finally
                {
                    SetDefaultPrinter("CUSTOM_VKP80");
                }
            });
        }

        [Fact]
        public void ComPortWritesTheMessageToThePort()
        {
            // The device end is opened before the page writes, so the five bytes written to
            // /tmp/kiwi-com can be read back from it.
            using (var device = new FileStream("/tmp/kiwi-com-device", FileMode.Open, FileAccess.Read))
            {
                Pages.With("", page =>
                {
                    // The arguments are the message and the port, then what the test passes as
                    // baud rate, parity, data bits and stop bits.
                    Assert.True(page.Eval("kiwi.comPort('hello', '/tmp/kiwi-com', 19200, 'Even', 7, 'Two')").GetBoolValue());
                    var read = new byte[5];
                    // Read may return fewer bytes than asked, so this expects the whole message in
                    // one read.
                    Assert.Equal(5, device.Read(read, 0, 5));
                    Assert.Equal("hello", Encoding.ASCII.GetString(read));

                    // A call with no arguments, a number as the message, and a port that does not
                    // exist must each fail in C# with InvalidOperationException.
                    Assert.Throws<InvalidOperationException>(() => page.Eval("kiwi.comPort()"));
                    // A write that fails after the port opened still closes the port.
                    var handles = Directory.GetFiles("/proc/self/fd").Length;
                    Assert.Throws<InvalidOperationException>(() => page.Eval("kiwi.comPort(1, '/tmp/kiwi-com')"));
                    // /proc/self/fd lists this process's open descriptors, so an equal count means
                    // the failed call left none open (Linux only).
                    Assert.Equal(handles, Directory.GetFiles("/proc/self/fd").Length);
                    Assert.Throws<InvalidOperationException>(() => page.Eval("kiwi.comPort('hello', '/tmp/no-such-port')"));
                });
            }
        }

        [Fact]
        public void IdleTimeGrowsUntilInput()
        {
            Pages.With("", page =>
            {
                Func<double> idle = () => page.Eval("kiwi.system.getIdleTime()").GetDoubleValue();
                // Two reads 500 ms apart should differ by about 500; the 400 to 1500 range allows
                // for timer and scheduling slack and shows the value is in milliseconds.
                var before = idle();
                Thread.Sleep(500);
                var later = idle();
                Assert.InRange(later - before, 400, 1500);

                // xdotool moves the pointer 5 pixels each way, which must count as input, so the
                // idle time has to fall under 300.
                Process.Start("xdotool", "mousemove_relative 5 5").WaitForExit();
                Assert.InRange(idle(), 0, 300);
            });
        }

        [Fact]
        public void PurgePrintQueueAnswersAtOnceAndThePageGoesOn()
        {
            Pages.With("", page =>
            {
                // Both calls, the one with no queue and the one naming CUSTOM, must answer true
                // straight away.
                Assert.True(page.Eval("kiwi.purgePrintQueue()").GetBoolValue());
                Assert.True(page.Eval("kiwi.purgePrintQueue('CUSTOM')").GetBoolValue());
                // The sleep, forced collection and finalizers let any work left by the purges
                // finish or fail before the page is asked to answer again.
                Thread.Sleep(1000);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Assert.Equal("0.1", page.Eval("kiwi.getApiVersion()").GetStringValue());
            });
        }
    }
}
