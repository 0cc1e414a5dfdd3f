using System;

namespace Kiwi.Platform.Common.Interfaces
{
    /// <summary>
    /// The platform's logger. The sender is the object that logs, or its type.
    /// </summary>
    public interface INiceLogger
    {
        void Debug(object sender, string message);
        void Info(object sender, string message);
        void Warning(object sender, string message);
        void Warning(object sender, Exception exception);
        void Error(object sender, string message);
        void Error(object sender, Exception exception);
    }
}
