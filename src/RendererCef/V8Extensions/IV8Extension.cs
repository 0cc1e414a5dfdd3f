/*
 * Describes a V8 extension as a name, its JavaScript source and a native handler.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    internal interface IV8Extension
    {
        string Name { get; }
        string Javascript { get; }
        CefV8Handler Handler { get; }
    }
}
