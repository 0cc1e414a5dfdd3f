/*
 * Checks the browser pool in one ordered test: a browser freed for reuse is handed out only after
 * a delay, a discarded one closes, disposing one leaves the pool running, and shutdown closes and
 * disposes what remains.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kiwi.Platform.Cef.KiwiCef;
using Xunit;

namespace Kiwi.Platform.Cef.Tests
{
    public class PoolTests
    {
        /// <summary>
        /// A browser as the embedding program pools it.
        /// </summary>
        private class PooledBrowser : TestBrowser
        {
            /// <summary>
            /// Constructing creates the control and registers the browser with the pool, so each
            /// instance is a pool member from the start.
            /// </summary>
            public PooledBrowser() : base("about:blank", null)
            {
                CreateControl();
                AddInstance(this);
            }

            /// <summary>
            /// The false flag is the one difference from Free, which passes true; the test expects
            /// it to close the browser instead of recycling it.
            /// </summary>
            public void Discard() => FreeInstance(this, false);

            public static PooledBrowser TakeFree() => GetFreeInstance<PooledBrowser>();
        }

        /// <summary>
        /// Polls at most 200 times, 100 ms apart (about 20 seconds), and returns without failing,
        /// so the assert that follows reports a timeout.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(100);
        }

        [Fact]
        public void FreedBrowsersAreHandedOutAfterTwoSecondsOrClosedAndShutdownEndsWhenAllAreDisposed()
        {
            var recycled = new PooledBrowser();
            var discarded = new PooledBrowser();
            recycled.Free();
            discarded.Discard();
            // Right after freeing, nothing is handed out yet.
            Assert.Null(PooledBrowser.TakeFree());

            // 2100 ms waits just past the two seconds after which the test expects a freed browser
            // to be available.
            Thread.Sleep(2100);
            Assert.Same(recycled, PooledBrowser.TakeFree());
            // Only one browser was freed for reuse, so a second take finds none.
            Assert.Null(PooledBrowser.TakeFree());

            // Its owner disposes one browser while another is in use: the pool goes on.
            var disposed = new PooledBrowser();
            // Dispose runs on another task with a 5000 ms limit, so a hang fails the test instead
            // of blocking it.
            Assert.True(Task.Run(() => disposed.Dispose()).Wait(5000));
            Assert.False(KiwiCefWebBrowser.IsShuttingDown);

            WaitFor(() => discarded.IsClosed);
            Assert.True(discarded.IsClosed);
            Assert.False(recycled.IsClosed);

            // Hands the taken browser back, so the test expects shutdown to close and dispose a
            // free pooled browser as well.
            recycled.Free();
            var shutdown = KiwiCefWebBrowser.ShutdownAsync();
            WaitFor(() => shutdown.IsCompleted);
            Assert.True(shutdown.IsCompleted);
            Assert.True(recycled.IsClosed && recycled.IsDisposed);
        }
    }
}
