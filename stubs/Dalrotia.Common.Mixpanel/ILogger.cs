// Replaces Dalrotia.Common.Mixpanel.Logging.ILogger: the log the analytics library writes to, supplied by its user.
using System;

namespace Dalrotia.Common.Mixpanel.Logging
{
    public interface ILogger
    {
        string Name { get; }

        void Debug(string message, params object[] args);

        void Info(string message, params object[] args);

        void Warn(string message, params object[] args);

        void Warn(Exception exception, string message, params object[] args);

        void Error(string message, params object[] args);

        void Error(Exception exception, string message, params object[] args);

        void Fatal(string message, params object[] args);

        void Fatal(Exception exception, string message, params object[] args);
    }
}
