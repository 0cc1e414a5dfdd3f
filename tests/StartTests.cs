/*
 * Opens a page from inside another page's test so that two browsers start, then checks CEF's
 * global command line and custom schemes against the settings set in TestBrowser's static
 * constructor.
 */
using Xilium.CefGlue;
using Xunit;

namespace Kiwi.Platform.Cef.Tests
{
    public class StartTests
    {
        [Fact]
        public void BrowsersStartCefOnceWithTheSwitchesOfTheSettings()
        {
            Pages.With("", first => Pages.With("", second => { }));

            var commandLine = CefCommandLine.Global;
            Assert.True(commandLine.HasSwitch("mute-audio"));
            Assert.False(commandLine.HasSwitch("disable-pinch"));
            Assert.False(commandLine.HasSwitch("disable-web-security") || commandLine.HasSwitch("allow-file-access-from-files"));
            // Of the two Flash files written, the 32_0_0_465 one is expected, and its version is
            // read from the name: 32_0_0_465 gives 32.0.0.465.
            Assert.EndsWith("pepflashplayer64_32_0_0_465.dll", commandLine.GetSwitchValue("ppapi-flash-path"));
            Assert.Equal("32.0.0.465", commandLine.GetSwitchValue("ppapi-flash-version"));
            Assert.Equal(new[] { "kiwiplatform" }, CefRuntime.CustomSchemes);
        }
    }
}
