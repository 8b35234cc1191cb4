using System.IO;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    /// <summary>
    /// The reported text: the event itself, then the log lines kept in memory before it, each in
    /// the log file's line format.
    /// </summary>
    internal class SentryTextFormatter : ITextFormatter
    {
        private readonly MemorySink _memorySink;
        private readonly SentryDataHelper _sentryDataHelper;
        private readonly MessageTemplateTextFormatter _lineFormatter = new MessageTemplateTextFormatter(LoggerFactory.SentryOutputTemplate);

        public SentryTextFormatter(MemorySink memorySink, SentryDataHelper sentryDataHelper)
        {
            _memorySink = memorySink;
            _sentryDataHelper = sentryDataHelper;
        }

        public void Format(LogEvent logEvent, TextWriter output)
        {
            _lineFormatter.Format(logEvent, output);
            output.WriteLine("Sentry id: {0}", _sentryDataHelper.SentryId);
            output.WriteLine("Recent log:");
            foreach (var recentEvent in _memorySink.GetEvents())
            {
                _lineFormatter.Format(recentEvent, output);
            }
        }
    }
}
