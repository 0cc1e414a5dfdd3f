/*
 * Answers every native call with the fixed version string below. It ignores the function name and
 * all arguments, and it never sets an exception.
 */
using Kiwi.Platform.Common.Interfaces;
using Kiwi.Platform.Common.Shared.SystemIdleChecker;

using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.Handlers
{
    internal class GetApiVersionV8Handler : CefV8Handler
    {
        private const string API_VERSION = "0.1";
        protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
        {
            returnValue = CefV8Value.CreateString(API_VERSION);
            exception = null;
            return true;
        }
    }
}
