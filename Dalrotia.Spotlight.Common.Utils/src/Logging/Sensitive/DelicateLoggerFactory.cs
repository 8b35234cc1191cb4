using System.Linq;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils.Logging.Sensitive
{
    /// <summary>
    /// Loggers for messages whose values may be sensitive (cache contents, keys); they write
    /// through the category logger of T. Values are passed as text only.
    /// </summary>
    [ExportEx(typeof(IDelicateLoggerFactory))]
    public class DelicateLoggerFactory : IDelicateLoggerFactory
    {
        public IDelicateLogger CreateLogger<T>() => new DelicateLogger(LoggerFactory.GetLogger<T>());

        private sealed class DelicateLogger : IDelicateLogger
        {
            private readonly ILogger _logger;

            public DelicateLogger(ILogger logger)
            {
                _logger = logger;
            }

            public void Debug(string message) => _logger.Debug(message);

            public void Debug(string messageTemplate, params string[] propertyValues) => _logger.Debug(messageTemplate, propertyValues.Cast<object>().ToArray());

            public void Information(string message) => _logger.Information(message);

            public void Information(string messageTemplate, params string[] propertyValues) => _logger.Information(messageTemplate, propertyValues.Cast<object>().ToArray());

            public void Warning(string message) => _logger.Warning(message);

            public void Error(string message) => _logger.Error(message);

            public void Error(System.Exception ex, string message) => _logger.Error(ex, message);
        }
    }
}
