/*
 * Implements Serilog's ILogger by forwarding each call to an inner logger that a factory builds on
 * first use, so a logger can be handed out before the logging pipeline exists. The Lazy field is
 * the main state: the first member that reads Value runs the factory, and every later call reuses
 * that result. If the factory returns null, the null-conditional calls are skipped, IsEnabled and
 * both Bind methods return false, and ForContext returns null. Dispose touches the inner logger
 * only if it was built and is disposable.
 */
using System;
using System.Collections.Generic;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    /// <summary>
    /// LoggerFactory caches one of these per component and type pair, with a factory that adds
    /// category and component enrichers to the root logger.
    /// </summary>
    public sealed class LazyLogger : ILogger
    {
        /// <summary>
        /// Lazy's default thread-safe mode runs the factory at most once, even when several threads
        /// log at the same moment. If the factory throws, that exception is cached and thrown again
        /// on every later read of Value, so each logging call would throw.
        /// </summary>
        private readonly Lazy<ILogger> _logger;
        /// <summary>
        /// Only Dispose reads or writes this flag. The logging members do not check it and keep
        /// forwarding after Dispose.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// The factory is not run here. A null factory is rejected at once by the Lazy constructor.
        /// </summary>
        public LazyLogger(Func<ILogger> factory)
        {
            _logger = new Lazy<ILogger>(factory);
        }

        /// <summary>
        /// Returns the inner logger's contextual logger rather than another LazyLogger, so any
        /// ForContext overload builds the inner logger at once instead of deferring it.
        /// </summary>
        public ILogger ForContext(ILogEventEnricher enricher)
        {
            return _logger.Value?.ForContext(enricher);
        }

        /// <summary>
        /// The returned logger applies these enrichers on top of those the inner logger already
        /// adds, such as category and component when built by LoggerFactory.
        /// </summary>
        public ILogger ForContext(IEnumerable<ILogEventEnricher> enrichers)
        {
            return _logger.Value?.ForContext(enrichers);
        }

        /// <summary>
        /// A caller that goes through the ILogger interface gets the interface's default for
        /// destructureObjects, not this one, because C# takes optional values from the call site's
        /// static type.
        /// </summary>
        public ILogger ForContext(string propertyName, object value, bool destructureObjects = false)
        {
            return _logger.Value?.ForContext(propertyName, value, destructureObjects);
        }

        /// <summary>
        /// Serilog adds a SourceContext property holding the full name of TSource; the category
        /// property from the inner logger stays.
        /// </summary>
        public ILogger ForContext<TSource>()
        {
            return _logger.Value?.ForContext<TSource>();
        }

        /// <summary>
        /// This overload is the non-generic twin of the one above and records the given type the
        /// same way.
        /// </summary>
        public ILogger ForContext(Type source)
        {
            return _logger.Value?.ForContext(source);
        }

        /// <summary>
        /// A prebuilt event is handed over as it is; the inner logger still runs its enrichers and
        /// sinks on it.
        /// </summary>
        public void Write(LogEvent logEvent)
        {
            _logger.Value?.Write(logEvent);
        }

        /// <summary>
        /// Level filtering is left to the inner logger, so even a level that is switched off makes
        /// this wrapper build the inner logger on its first call.
        /// </summary>
        public void Write(LogEventLevel level, string messageTemplate)
        {
            _logger.Value?.Write(level, messageTemplate);
        }

        /// <summary>
        /// The one-, two- and three-value generic overloads pass values on without building a
        /// params array at the call site. Values fill the template's holes in order.
        /// </summary>
        public void Write<T>(LogEventLevel level, string messageTemplate, T propertyValue)
        {
            _logger.Value?.Write(level, messageTemplate, propertyValue);
        }

        public void Write<T0, T1>(LogEventLevel level, string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Write(level, messageTemplate, propertyValue0, propertyValue1);
        }

        public void Write<T0, T1, T2>(LogEventLevel level, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Write(level, messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        /// <summary>
        /// The array is passed through unchanged, and its values are bound to the template holes
        /// left to right. For example, "Copied {Count} files to {Folder}" with (3, "logs") gives
        /// Count = 3 and Folder = "logs".
        /// </summary>
        public void Write(LogEventLevel level, string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Write(level, messageTemplate, propertyValues);
        }

        /// <summary>
        /// The exception is attached to the event itself, not merged into the message.
        /// LoggerFactory's file template prints it through its {Exception} token.
        /// </summary>
        public void Write(LogEventLevel level, Exception exception, string messageTemplate)
        {
            _logger.Value?.Write(level, exception, messageTemplate);
        }

        public void Write<T>(LogEventLevel level, Exception exception, string messageTemplate, T propertyValue)
        {
            _logger.Value?.Write(level, exception, messageTemplate, propertyValue);
        }

        public void Write<T0, T1>(LogEventLevel level, Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Write(level, exception, messageTemplate, propertyValue0, propertyValue1);
        }

        public void Write<T0, T1, T2>(LogEventLevel level, Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Write(level, exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        public void Write(LogEventLevel level, Exception exception, string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Write(level, exception, messageTemplate, propertyValues);
        }

        /// <summary>
        /// A null inner logger reports false, so callers that guard costly message building with
        /// IsEnabled skip that work. Asking this question also builds the inner logger.
        /// </summary>
        public bool IsEnabled(LogEventLevel level)
        {
            return _logger.Value?.IsEnabled(level) ?? false;
        }

        /// <summary>
        /// The Verbose overloads forward to the matching inner call. Whether Verbose events are
        /// kept is decided by the inner logger's level settings and sinks.
        /// </summary>
        public void Verbose(string messageTemplate)
        {
            _logger.Value?.Verbose(messageTemplate);
        }

        public void Verbose<T>(string messageTemplate, T propertyValue)
        {
            _logger.Value?.Verbose(messageTemplate, propertyValue);
        }

        public void Verbose<T0, T1>(string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Verbose(messageTemplate, propertyValue0, propertyValue1);
        }

        public void Verbose<T0, T1, T2>(string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Verbose(messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        public void Verbose(string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Verbose(messageTemplate, propertyValues);
        }

        /// <summary>
        /// Overloads that take an exception follow the same pattern at every level, placing the
        /// exception before the template.
        /// </summary>
        public void Verbose(Exception exception, string messageTemplate)
        {
            _logger.Value?.Verbose(exception, messageTemplate);
        }

        public void Verbose<T>(Exception exception, string messageTemplate, T propertyValue)
        {
            _logger.Value?.Verbose(exception, messageTemplate, propertyValue);
        }

        public void Verbose<T0, T1>(Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Verbose(exception, messageTemplate, propertyValue0, propertyValue1);
        }

        public void Verbose<T0, T1, T2>(Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Verbose(exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        public void Verbose(Exception exception, string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Verbose(exception, messageTemplate, propertyValues);
        }

        /// <summary>
        /// The Debug overloads mirror the Verbose set one for one. LoggerFactory's root logger
        /// forwards Debug and above to its in-memory sink.
        /// </summary>
        public void Debug(string messageTemplate)
        {
            _logger.Value?.Debug(messageTemplate);
        }

        public void Debug<T>(string messageTemplate, T propertyValue)
        {
            _logger.Value?.Debug(messageTemplate, propertyValue);
        }

        public void Debug<T0, T1>(string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Debug(messageTemplate, propertyValue0, propertyValue1);
        }

        public void Debug<T0, T1, T2>(string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Debug(messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        public void Debug(string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Debug(messageTemplate, propertyValues);
        }

        public void Debug(Exception exception, string messageTemplate)
        {
            _logger.Value?.Debug(exception, messageTemplate);
        }

        public void Debug<T>(Exception exception, string messageTemplate, T propertyValue)
        {
            _logger.Value?.Debug(exception, messageTemplate, propertyValue);
        }

        public void Debug<T0, T1>(Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Debug(exception, messageTemplate, propertyValue0, propertyValue1);
        }

        public void Debug<T0, T1, T2>(Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Debug(exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        public void Debug(Exception exception, string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Debug(exception, messageTemplate, propertyValues);
        }

        /// <summary>
        /// The Information overloads forward the same way. Information is the file level
        /// LoggerFactory falls back to when the registry holds no valid level.
        /// </summary>
        public void Information(string messageTemplate)
        {
            _logger.Value?.Information(messageTemplate);
        }

        public void Information<T>(string messageTemplate, T propertyValue)
        {
            _logger.Value?.Information(messageTemplate, propertyValue);
        }

        public void Information<T0, T1>(string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Information(messageTemplate, propertyValue0, propertyValue1);
        }

        public void Information<T0, T1, T2>(string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Information(messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        public void Information(string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Information(messageTemplate, propertyValues);
        }

        public void Information(Exception exception, string messageTemplate)
        {
            _logger.Value?.Information(exception, messageTemplate);
        }

        public void Information<T>(Exception exception, string messageTemplate, T propertyValue)
        {
            _logger.Value?.Information(exception, messageTemplate, propertyValue);
        }

        public void Information<T0, T1>(Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Information(exception, messageTemplate, propertyValue0, propertyValue1);
        }

        public void Information<T0, T1, T2>(Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Information(exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        public void Information(Exception exception, string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Information(exception, messageTemplate, propertyValues);
        }

        /// <summary>
        /// The Warning overloads forward with the same argument order as every other level.
        /// </summary>
        public void Warning(string messageTemplate)
        {
            _logger.Value?.Warning(messageTemplate);
        }

        public void Warning<T>(string messageTemplate, T propertyValue)
        {
            _logger.Value?.Warning(messageTemplate, propertyValue);
        }

        public void Warning<T0, T1>(string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Warning(messageTemplate, propertyValue0, propertyValue1);
        }

        public void Warning<T0, T1, T2>(string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Warning(messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        public void Warning(string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Warning(messageTemplate, propertyValues);
        }

        public void Warning(Exception exception, string messageTemplate)
        {
            _logger.Value?.Warning(exception, messageTemplate);
        }

        public void Warning<T>(Exception exception, string messageTemplate, T propertyValue)
        {
            _logger.Value?.Warning(exception, messageTemplate, propertyValue);
        }

        public void Warning<T0, T1>(Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Warning(exception, messageTemplate, propertyValue0, propertyValue1);
        }

        public void Warning<T0, T1, T2>(Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Warning(exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        public void Warning(Exception exception, string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Warning(exception, messageTemplate, propertyValues);
        }

        /// <summary>
        /// The Error overloads forward the same way. In LoggerFactory's pipeline, Error is the
        /// lowest level that reaches the Sentry sink.
        /// </summary>
        public void Error(string messageTemplate)
        {
            _logger.Value?.Error(messageTemplate);
        }

        public void Error<T>(string messageTemplate, T propertyValue)
        {
            _logger.Value?.Error(messageTemplate, propertyValue);
        }

        public void Error<T0, T1>(string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Error(messageTemplate, propertyValue0, propertyValue1);
        }

        public void Error<T0, T1, T2>(string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Error(messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        public void Error(string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Error(messageTemplate, propertyValues);
        }

        public void Error(Exception exception, string messageTemplate)
        {
            _logger.Value?.Error(exception, messageTemplate);
        }

        public void Error<T>(Exception exception, string messageTemplate, T propertyValue)
        {
            _logger.Value?.Error(exception, messageTemplate, propertyValue);
        }

        public void Error<T0, T1>(Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Error(exception, messageTemplate, propertyValue0, propertyValue1);
        }

        public void Error<T0, T1, T2>(Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Error(exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        public void Error(Exception exception, string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Error(exception, messageTemplate, propertyValues);
        }

        /// <summary>
        /// The Fatal overloads forward the same way. Fatal is the only level LoggerFactory's root
        /// logger sends to MixpanelSink.
        /// </summary>
        public void Fatal(string messageTemplate)
        {
            _logger.Value?.Fatal(messageTemplate);
        }

        public void Fatal<T>(string messageTemplate, T propertyValue)
        {
            _logger.Value?.Fatal(messageTemplate, propertyValue);
        }

        public void Fatal<T0, T1>(string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Fatal(messageTemplate, propertyValue0, propertyValue1);
        }

        public void Fatal<T0, T1, T2>(string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Fatal(messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        public void Fatal(string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Fatal(messageTemplate, propertyValues);
        }

        public void Fatal(Exception exception, string messageTemplate)
        {
            _logger.Value?.Fatal(exception, messageTemplate);
        }

        public void Fatal<T>(Exception exception, string messageTemplate, T propertyValue)
        {
            _logger.Value?.Fatal(exception, messageTemplate, propertyValue);
        }

        public void Fatal<T0, T1>(Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            _logger.Value?.Fatal(exception, messageTemplate, propertyValue0, propertyValue1);
        }

        public void Fatal<T0, T1, T2>(Exception exception, string messageTemplate, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2)
        {
            _logger.Value?.Fatal(exception, messageTemplate, propertyValue0, propertyValue1, propertyValue2);
        }

        public void Fatal(Exception exception, string messageTemplate, params object[] propertyValues)
        {
            _logger.Value?.Fatal(exception, messageTemplate, propertyValues);
        }

        public bool BindMessageTemplate(string messageTemplate, object[] propertyValues, out MessageTemplate parsedTemplate, out IEnumerable<LogEventProperty> boundProperties)
        {
            // Both out parameters are assigned before the call because the null-conditional call
            // may be skipped, and C# requires them to be definitely assigned on every path.
            parsedTemplate = default;
            boundProperties = default;
            // When the inner logger exists, its call overwrites both out values. Otherwise the
            // caller gets defaults and false.
            return _logger.Value?.BindMessageTemplate(messageTemplate, propertyValues, out parsedTemplate, out boundProperties) ?? false;
        }

        public bool BindProperty(string propertyName, object value, bool destructureObjects, out LogEventProperty property)
        {
            // This is the same definite-assignment rule as in BindMessageTemplate: property stays
            // default when there is no inner logger.
            property = default;
            return _logger.Value?.BindProperty(propertyName, value, destructureObjects, out property) ?? false;
        }

        public void Dispose()
        {
            // IsValueCreated is checked before Value, so Dispose never runs the factory. A wrapper
            // that never logged has nothing to dispose.
            if (!_disposed && _logger.IsValueCreated && _logger.Value is IDisposable d)
            {
                // The flag is set before the inner Dispose runs, so a second call does nothing
                // even if the first inner Dispose threw.
                _disposed = true;
                d.Dispose();
            }
        }
    }
}
