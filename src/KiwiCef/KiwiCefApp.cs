/*
 * Configures Chromium for the kiosk as CEF starts its processes. A set of switches is appended to
 * each process's command line: some are fixed, and some are chosen by the boolean properties,
 * which are read at that moment. The class also supplies the renderer-side handler that installs
 * the kiwi extensions, and it registers the kiwiplatform URL scheme.
 */
using System.Linq;
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.KiwiCef
{
    public class KiwiCefApp : CefApp
    {
        public bool EnableFlash { get; set; }
        public bool EnablePdf { get; set; }
        public bool DisablePinch { get; set; }
        public bool MuteAudio { get; set; }
		public bool CefDisableGpuCompositing { get; set; }
		public bool CefDisableAcceleredVideoDecode { get; set; }

		protected override void OnBeforeCommandLineProcessing(string processType, CefCommandLine commandLine)
        {
            commandLine.AppendSwitch("--enable-print-preview");

            // GPU compositing and accelerated video decoding can each be switched off on their
            // own, for machines where they misbehave.
            if (CefDisableGpuCompositing)
            {
                commandLine.AppendSwitch("--disable-gpu-compositing");
            }
			if (CefDisableAcceleredVideoDecode)
			{
				commandLine.AppendSwitch("--disable-accelerated-video-decode");
			}

			// Disable PDF only for main process. It can cause crashes on some odd PCs.
			if (!EnablePdf && processType == null)
            {
                commandLine.AppendSwitch("--disable-pdf-extension");
                commandLine.AppendSwitch("--disable-extensions");
            }

            commandLine.AppendSwitch("--disable-xframe-security");

            // webkitGetUserMedia - elements that have access to user media devices such as camera or microphone
            commandLine.AppendSwitch("--enable-media-stream");

            if (EnableFlash)
            {
                // Flash switches are added only when FlashUtils finds a Flash installation; with
                // none, EnableFlash has no effect.
                var flashVersion = FlashUtils.GetNewest();

                if (flashVersion != null)
                {
                    commandLine.AppendSwitch("--enable-npapi");
                    commandLine.AppendSwitch("--plugin-policy=allow");
                    commandLine.AppendSwitch("--enable-system-flash");
                    commandLine.AppendSwitch("--ppapi-flash-path", flashVersion.Path);
                    commandLine.AppendSwitch("--ppapi-flash-version", flashVersion.Version.ToString());
                }
            }

            if (MuteAudio)
            {
				// Disable audio
				// https://bitbucket.org/chromiumembedded/cef/issues/2305/mute-audio-switch-does-nothing-cef20171123
				commandLine.AppendSwitch("--mute-audio");
			}

            if (DisablePinch)
            {
                commandLine.AppendSwitch("--disable-pinch");
            }

            // Lets media on pages start playing without a prior user gesture.
            commandLine.AppendSwitch("--autoplay-policy", "no-user-gesture-required");
        }

		protected override CefRenderProcessHandler GetRenderProcessHandler()
        {
            return new KiwiCefRenderProcessHandler();
        }

        protected override void OnRegisterCustomSchemes(CefSchemeRegistrar registrar)
        {
            // Registers the kiwiplatform scheme with fixed flags. This override runs in each
            // process, so every process knows the scheme.
            registrar.AddCustomScheme("kiwiplatform", true, true, true, false, false, false);

			base.OnRegisterCustomSchemes(registrar);
		}
    }
}
