/*
 * Adapts the library's logging interface to a Serilog logger. Each call is forwarded with its
 * message template and arguments unchanged, with Info mapped to Information and Warn mapped to
 * Warning. The library's messages therefore reach the telemetry component's log and get Serilog's
 * structured-template handling.
 */
using Serilog;
using System;

namespace Dalrotia.Spotlight.Common.Telemetry.Mixpanel
{
    internal class MixpanelLoggerAdapter : Dalrotia.Common.Mixpanel.Logging.ILogger
    {
        private readonly ILogger _logger;
        public MixpanelLoggerAdapter(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// A fixed name reported to the library. It is not taken from the wrapped logger.
        /// </summary>
        public string Name => "MixpanelLogger";

        public void Debug(string message, params object[] args)
        {
            _logger.Debug(message, args);
        }

        public void Info(string message, params object[] args)
        {
            _logger.Information(message, args);
        }

        public void Warn(string message, params object[] args)
        {
            _logger.Warning(message, args);
        }

        public void Warn(Exception exception, string message, params object[] args)
        {
            _logger.Warning(exception, message, args);
        }

        public void Error(string message, params object[] args)
        {
            _logger.Error(message, args);
        }

        public void Error(Exception exception, string message, params object[] args)
        {
            _logger.Error(exception, message, args);
        }

        public void Fatal(string message, params object[] args)
        {
            _logger.Fatal(message, args);
        }

        public void Fatal(Exception exception, string message, params object[] args)
        {
            _logger.Fatal(exception, message, args);
        }
    }
}
