/*
 * Gets how long the user has been idle by subtracting the tick count of the last user input from
 * the current one.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Kiwi.Platform.Common.Shared.SystemIdleChecker
{
    public abstract class SlimSystemIdleCheckerBase
    {
        public static class NativeMethods
        {
            [StructLayout(LayoutKind.Sequential)]
            private struct LASTINPUTINFO
            {
                public uint cbSize;
                public uint dwTime;
            }

            [DllImport("user32.dll", SetLastError = true)]
            private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

            /// <summary>
            /// Time since the last user input.
            /// </summary>
            public static TimeSpan GetIdleTime()
            {
                var lastInputInfo = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)) };
                // With SetLastError set, the parameterless Win32Exception picks up the error code
                // the failed call left.
                if (!GetLastInputInfo(ref lastInputInfo))
                    throw new Win32Exception();

                // Both counts are 32-bit milliseconds that wrap, so the subtraction is done
                // unsigned: now 5 and last input 4294967290 give 11 ms.
                return TimeSpan.FromMilliseconds(unchecked((uint)Environment.TickCount - lastInputInfo.dwTime));
            }
        }
    }
}
