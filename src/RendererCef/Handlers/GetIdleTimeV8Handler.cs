/*
 * Answers every native call with the system idle time in milliseconds, as a double, taken from
 * SlimSystemIdleCheckerBase.NativeMethods.GetIdleTime; it ignores the name and the arguments.
 */
using Kiwi.Platform.Common.Interfaces;
using Kiwi.Platform.Common.Shared.SystemIdleChecker;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.Handlers
{
    internal class GetIdleTimeV8Handler : CefV8Handler
    {
        protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
        {
            returnValue = CefV8Value.CreateDouble(SlimSystemIdleCheckerBase.NativeMethods.GetIdleTime().TotalMilliseconds);
            exception = null;
            return true;
        }
    }
}
