using System;
using System.Threading;

namespace Kiwi.Platform.Common.Utils
{
    public static class Defensive
    {
        private const int MAIN_THREAD_ID = 1;

        /// <summary>
        /// Runs the action and swallows its exception. Returns whether it succeeded.
        /// </summary>
        public static bool Try(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Throws when called on the program's main thread.
        /// </summary>
        public static void VerifyNotMainThread()
        {
            if (Thread.CurrentThread.ManagedThreadId == MAIN_THREAD_ID)
                throw new InvalidOperationException("Tuto operaci nelze volat z hlavniho vlakna.");
        }
    }
}
