using Dalrotia.Spotlight.Core.Telemetry;
using DryIoc;
using Serilog.Core;
using Serilog.Events;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    /// <summary>
    /// Sends the events it gets (the root logger hands it fatal ones) to telemetry, once the
    /// program has set its container and the container holds a telemetry service.
    /// </summary>
    internal class MixpanelSink : ILogEventSink
    {
        public const string EventName = "Spotlight Fatal Error";

        public IContainer Container { get; set; }

        public void Emit(LogEvent logEvent)
        {
            var telemetry = Container?.Resolve<ITelemetry>(null, IfUnresolved.ReturnDefault);
            telemetry?.CreateEvent(EventName)
                      .WithProperty("Message", logEvent.RenderMessage())
                      .WithProperty("Exception", logEvent.Exception?.GetType().FullName ?? string.Empty)
                      .Send();
        }
    }
}
