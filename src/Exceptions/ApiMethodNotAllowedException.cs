/*
 * Exception whose message embeds a method name; the web client catches it and returns false.
 */
using System;

namespace Kiwi.Platform.Cef.Exceptions
{
    public class ApiMethodNotAllowedException : Exception
    {
        public ApiMethodNotAllowedException(string methodName)
            : base("Kiwi API '" + methodName + "' neni povoleno v konfiguraci.") { }
    }
}
