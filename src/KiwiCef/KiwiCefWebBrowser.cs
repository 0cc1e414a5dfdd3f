/*
 * Keeps a static pool of browsers that subclasses add with AddInstance, release with FreeInstance
 * and take back with GetFreeInstance. A background thread, started by the static constructor,
 * closes pooled instances that have been free for over two seconds and are marked for disposal, or
 * every such free one once ShutdownAsync sets IsShuttingDown. A non-null FreedTime is what makes
 * an instance available, and Use clears it when the instance is handed out again. The static pool
 * lock guards the list, and a per-instance lock guards the free and disposal state. FreeInstance
 * takes the instance lock while it holds the pool lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kiwi.Platform.Common.Interfaces;
using Kiwi.Platform.Common.Utils;
using Xilium.CefGlue.WindowsForms;

namespace Kiwi.Platform.Cef.KiwiCef
{
    public abstract class KiwiCefWebBrowser : CefWebBrowser
    {
        /// <summary>
        /// Only ShutdownAsync sets this, and nothing resets it.
        /// </summary>
        public static bool IsShuttingDown { get; private set; }

        private static readonly List<KiwiCefWebBrowser> MANAGED_INSTANCES = new List<KiwiCefWebBrowser>();
        private static readonly object MANAGED_INSTANCES_LOCK = new object();
        private static readonly Thread CLEANUP_THREAD;
        /// <summary>
        /// An instance must have been free for strictly longer than this before it is reused or
        /// closed.
        /// </summary>
        private static readonly TimeSpan CLEANUP_MIN_FREE_TIME = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan CLEANUP_PERIOD = TimeSpan.FromSeconds(15);
        private static readonly TimeSpan CLEANUP_PERIOD_WHEN_CLOSING = TimeSpan.FromSeconds(1);

        private readonly object _instanceLock = new object();

        public DateTime? FreedTime { get; private set; }
        /// <summary>
        /// True only between MarkFree and Use, and only for instances that are neither marked for
        /// disposal nor closed.
        /// </summary>
        public bool IsFree => FreedTime != null && ToBeDisposed == false && IsClosed == false;

        private bool _toBeDisposed;
        public bool ToBeDisposed
        {
            get
            {
                // A closed browser also counts as marked for disposal, so GetFreeInstance skips
                // it.
                return _toBeDisposed || IsClosed;
            }
            private set
            {
                // This is a one-way flag, so a browser marked for disposal can never return to the
                // pool.
                if (_toBeDisposed && value == false)
                    throw new InvalidOperationException("Cannot unset ToBeDisposed once it is set.");
                _toBeDisposed = value;
            }
        }

        public bool IsClosed { get; internal set; }

        public event EventHandler Freed;

        public abstract void Free();

        static KiwiCefWebBrowser()
        {
            // As a background thread it does not keep the process alive on exit.
            CLEANUP_THREAD = new Thread(CleanupRoutine) { IsBackground = true, Name = "CEF Cleanup Thread" };
            CLEANUP_THREAD.Start();
        }

        protected KiwiCefWebBrowser(INiceLogger logger)
        {
            // Page scripts cannot close the browser window.
            BrowserSettings = new Xilium.CefGlue.CefBrowserSettings { JavaScriptCloseWindows = Xilium.CefGlue.CefState.Disabled };
            XiliumProcessHelper.StartNormalXiliumOnce(logger);
        }

        public static Task ShutdownAsync()
        {
            IsShuttingDown = true;

            // The wait runs on a task, so the caller is not blocked until the cleanup loop ends.
            return Task.Factory.StartNew(() =>
            {
                CLEANUP_THREAD.Join();
            });
        }

        public static void CleanupRoutine()
        {
            // Polls checkAction every 500 ms until it returns true or the period elapses. With a
            // 15 s period this lets a shutdown be noticed within about half a second.
            Action<TimeSpan, Func<bool>> doInSpecialPeriod = (period, checkAction) =>
            {
                var start = DateTime.Now;

                while (checkAction() == false && (DateTime.Now - start) < period)
                    Thread.Sleep(500);
            };

            for (; ; )
            {
                KiwiCefWebBrowser[] freesToClose;
                lock (MANAGED_INSTANCES_LOCK)
                {
                    // Takes a snapshot under the lock so that the slow Close calls below run
                    // outside it. During shutdown, instances still in use (FreedTime null) are
                    // never picked here.
                    freesToClose = MANAGED_INSTANCES
                        .Where(FreeLongEnough)
                        .Where(inst => (IsShuttingDown || inst.ToBeDisposed) && inst.IsDisposed == false)
                        .ToArray();
                }
                foreach (var freeBrowser in freesToClose)
                {
                    lock (MANAGED_INSTANCES_LOCK)
                    {
                        // A browser that GetFreeInstance handed out since the copy stays open.
                        if (freeBrowser.FreedTime == null)
                            continue;
                        MANAGED_INSTANCES.Remove(freeBrowser);
                    }
                    // Close removes the instance again, which does nothing because it is already
                    // gone from the list.
                    freeBrowser.Close(true);
                }

                if (IsShuttingDown == false)
                {
                    doInSpecialPeriod(CLEANUP_PERIOD, () => IsShuttingDown);
                }
                else
                {
                    lock (MANAGED_INSTANCES_LOCK)
                    {
                        // All returns true on an empty list, so shutdown also finishes when
                        // nothing is pooled.
                        if (MANAGED_INSTANCES.All(inst => inst.IsDisposed))
                            break;
                    }

                    Thread.Sleep(CLEANUP_PERIOD_WHEN_CLOSING);
                }

                lock (MANAGED_INSTANCES_LOCK)
                {
                    // Drops entries closed by other code paths so they are not scanned again.
                    MANAGED_INSTANCES.Where(inst => inst.IsClosed).ToList().ForEach(inst => MANAGED_INSTANCES.Remove(inst));
                }
            }
        }

        public void Close(bool force)
        {
            lock (MANAGED_INSTANCES_LOCK)
            {
                // Removes the instance first, so GetFreeInstance cannot hand out a browser that is
                // being closed.
                MANAGED_INSTANCES.Remove(this);
            }

            lock (_instanceLock)
            {
                if (Browser != null)
                    CloseBrowser(force);
            }
        }

        private static bool FreeLongEnough(KiwiCefWebBrowser inst)
        {
            // Example: freed at 10:00:00.0, it is not long enough at 10:00:01.5 and is long enough
            // at 10:00:02.1.
            return inst.FreedTime == null ? false : ((DateTime.Now - (DateTime)inst.FreedTime) > CLEANUP_MIN_FREE_TIME);
        }

        protected static void AddInstance(KiwiCefWebBrowser instance)
        {
            lock (MANAGED_INSTANCES_LOCK)
            {
                if (MANAGED_INSTANCES == null)
                    throw new CefShutdownException();
                MANAGED_INSTANCES.Add(instance);
            }
        }

        protected static void FreeInstance(KiwiCefWebBrowser instance, bool allowRecyclation)
        {
            lock (MANAGED_INSTANCES_LOCK)
            {
                if (MANAGED_INSTANCES == null)
                    throw new CefShutdownException();

                // Freed handlers therefore run while the pool lock is held.
                instance.MarkFree();
                if (allowRecyclation == false)
                    instance.MarkForDisposition();
            }
        }

        protected static T GetFreeInstance<T>() where T : KiwiCefWebBrowser
        {
            lock (MANAGED_INSTANCES_LOCK)
            {
                if (MANAGED_INSTANCES == null)
                    throw new CefShutdownException();

                // Picks the instance of type T that was freed earliest among the eligible ones, or
                // null when there is none.
                var freeInstanceOfCorrectType = MANAGED_INSTANCES
                    .Where(inst => inst is T)
                    .Where(inst => inst.ToBeDisposed == false)
                    .Where(inst => inst.IsFree)
                    .Where(FreeLongEnough)
                    .OrderBy(inst => inst.FreedTime)
                    .FirstOrDefault();
                // Use clears FreedTime while the pool lock is still held, so the cleanup thread's
                // recheck sees the instance as taken.
                return freeInstanceOfCorrectType?.Use() as T;
            }
        }

        private void CloseBrowser(bool force)
        {
            base.Dispose(true);
        }

        protected void MarkFree()
        {
            lock (_instanceLock)
            {
                FreedTime = DateTime.Now;
            }
            // Raised outside the instance lock.
            OnFreed();
        }

        protected KiwiCefWebBrowser Use()
        {
            lock (_instanceLock)
            {
                // Throws when the instance is not available, which callers avoid by filtering
                // first.
                if (!IsFree || ToBeDisposed || IsClosed)
                    throw new InvalidOperationException();
                FreedTime = null;
                return this;
            }
        }

        protected void MarkForDisposition()
        {
            lock (_instanceLock)
            {
                ToBeDisposed = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposal closes the browser, which can be slow, so doing it on the main thread could
            // block the UI.
            Defensive.VerifyNotMainThread();
            // Disposal runs first; only afterwards is the instance removed from the pool under the
            // pool lock.
            base.Dispose(disposing);
            // Disposing a browser takes only it out of the pool; the pool ends with ShutdownAsync.
            lock (MANAGED_INSTANCES_LOCK)
            {
                MANAGED_INSTANCES.Remove(this);
            }
        }

        protected virtual void OnFreed()
        {
            Freed?.Invoke(this, EventArgs.Empty);
        }

        public class CefShutdownException : InvalidOperationException
        {
            public CefShutdownException() { }
        }
    }
}
