// Replaces the Sentry.Serilog library: a Serilog sink that hands log events to the Sentry SDK (events and breadcrumbs).
using System;
using System.IO;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;

namespace Sentry.Serilog
{
    /// <summary>
    /// The SDK options plus what the sink reads: the levels from which an event becomes a Sentry
    /// event or a breadcrumb, the formatter of the message, and whether the sink starts the SDK.
    /// </summary>
    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumEventLevel { get; set; } = LogEventLevel.Error;

        public LogEventLevel MinimumBreadcrumbLevel { get; set; } = LogEventLevel.Information;

        public ITextFormatter TextFormatter { get; set; }

        public bool InitializeSdk { get; set; } = true;
    }

    internal sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions _options;
        private readonly IDisposable _sdk;

        public SentrySink(SentrySerilogOptions options)
        {
            _options = options;
            if (options.InitializeSdk)
            {
                _sdk = SentrySdk.Init(options);
            }
        }

        public void Emit(LogEvent logEvent)
        {
            var text = Format(logEvent);
            var category = logEvent.Properties.TryGetValue("SourceContext", out var source) ? source.ToString().Trim('"') : null;

            if (logEvent.Level >= _options.MinimumEventLevel)
            {
                var sentryEvent = new SentryEvent(logEvent.Exception)
                {
                    Message = new SentryMessage { Message = logEvent.MessageTemplate.Text, Formatted = text },
                    Level = ToSentryLevel(logEvent.Level),
                    Logger = category
                };
                SentrySdk.CaptureEvent(sentryEvent);
            }

            if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
            {
                SentrySdk.AddBreadcrumb(text, category, level: ToBreadcrumbLevel(logEvent.Level));
            }
        }

        public void Dispose()
        {
            _sdk?.Dispose();
        }

        private string Format(LogEvent logEvent)
        {
            if (_options.TextFormatter == null)
            {
                return logEvent.RenderMessage();
            }

            using (var writer = new StringWriter())
            {
                _options.TextFormatter.Format(logEvent, writer);
                return writer.ToString();
            }
        }

        private static SentryLevel ToSentryLevel(LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Fatal:
                    return SentryLevel.Fatal;
                case LogEventLevel.Error:
                    return SentryLevel.Error;
                case LogEventLevel.Warning:
                    return SentryLevel.Warning;
                case LogEventLevel.Information:
                    return SentryLevel.Info;
                default:
                    return SentryLevel.Debug;
            }
        }

        private static BreadcrumbLevel ToBreadcrumbLevel(LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Fatal:
                    return BreadcrumbLevel.Fatal;
                case LogEventLevel.Error:
                    return BreadcrumbLevel.Error;
                case LogEventLevel.Warning:
                    return BreadcrumbLevel.Warning;
                case LogEventLevel.Information:
                    return BreadcrumbLevel.Info;
                default:
                    return BreadcrumbLevel.Debug;
            }
        }
    }
}

namespace Serilog
{
    using Sentry.Serilog;
    using Serilog.Configuration;

    public static class SentrySinkExtensions
    {
        /// <summary>
        /// WriteTo.Sentry(o => ...): the options are set by the caller before the sink is made.
        /// </summary>
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration, Action<SentrySerilogOptions> configureOptions)
        {
            var options = new SentrySerilogOptions();
            configureOptions?.Invoke(options);
            return loggerConfiguration.Sink(new SentrySink(options));
        }
    }
}
