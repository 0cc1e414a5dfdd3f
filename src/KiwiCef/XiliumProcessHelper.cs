/*
 * Starts CEF once per process: the first caller, under a lock, records its logger, builds a
 * KiwiCefApp from GlobalSettings switches, loads the native runtime and initializes it, while
 * every later call returns at once, even with another logger.
 */
using System;
using Kiwi.Platform.Common.Interfaces;
using Kiwi.Platform.Configuration.Settings;
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.KiwiCef
{
    public static class XiliumProcessHelper
    {
        private static readonly object START_LOCK = new object();
        private static bool _started;

        /// <summary>
        /// The logger that the process started CEF with.
        /// </summary>
        internal static INiceLogger Logger { get; private set; }

        /// <summary>
        /// Initializes CEF once per process, with a KiwiCefApp whose switches come from GlobalSettings.
        /// </summary>
        public static void StartNormalXiliumOnce(INiceLogger logger)
        {
            lock (START_LOCK)
            {
                if (_started)
                    return;
                // The flag is set before the runtime is loaded, so if Load or Initialize throws,
                // later calls do not try again.
                _started = true;
                // May be null, which is why the logging below uses ?.
                Logger = logger;

                var settings = GlobalSettings.Instance;
                var app = new KiwiCefApp
                {
                    EnableFlash = settings.EnableFlash,
                    EnablePdf = settings.EnablePdf,
                    DisablePinch = settings.DisablePinch,
                    MuteAudio = settings.MuteAudio,
                    CefDisableGpuCompositing = settings.CefDisableGpuCompositing,
                    CefDisableAcceleredVideoDecode = settings.CefDisableAcceleredVideoDecode
                };

                CefRuntime.Load();
                // CEF gets the process's own command line, program path included, and default
                // CefSettings.
                CefRuntime.Initialize(new CefMainArgs(Environment.GetCommandLineArgs()), new CefSettings(), app, IntPtr.Zero);
                logger?.Info(typeof(XiliumProcessHelper), "CEF byl inicializovan.");
            }
        }
    }
}
