/*
 * A minimal sink that accepts log text one line at a time.
 */
namespace Kiwi.Platform.Cef.RendererCef.V8Extensions.LogExtension
{
    internal interface ILineLogger
    {
        void WriteLine(string line);
    }
}
