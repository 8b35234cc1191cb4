/*
 * Sends setup telemetry through IEventTracker. The install event comes from the record retrieved
 * through IInstallEventDataProvider, and the uninstall event from data passed in.
 * SetupTelemetryData holds the fields both events share and turns them into the string values used
 * as event properties, while each subclass builds its own property dictionary.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using DryIocAttributes;
using Serilog;
using ServiceStack.Text;

namespace Dalrotia.Spotlight.Service.Core.Setup
{
    [ExportEx(typeof(ISetupTelemetry))]
    public class SetupTelemetry : ISetupTelemetry
    {
        private readonly IEventTracker _eventTracker;
        private readonly IInstallEventDataProvider _installEventDataProvider;
        private readonly ILogger _logger = LoggerFactory.GetLogger<SetupTelemetry>();

        public SetupTelemetry(IEventTracker eventTracker, IInstallEventDataProvider installEventDataProvider)
        {
            _eventTracker = eventTracker;
            _installEventDataProvider = installEventDataProvider;
        }

        public void SendInstallEvent()
        {
            try
            {
                // RetrieveAndRemove removes the record before Install runs. If Install throws, the
                // error is logged and the event is not sent again on a later call. No record means
                // no event.
                _installEventDataProvider.RetrieveAndRemove()
                    .MatchSome(installEvent => _eventTracker.Install(installEvent.ToProperties()));
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to send install event");
            }
        }

        public void SendUninstallEvent(UninstallTelemetryData telemetryData)
        {
            try
            {
                _eventTracker.Uninstall(telemetryData.ToProperties());
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to send an uninstall event");
            }
        }
    }

    public abstract class SetupTelemetryData
    {
        public int Id { get; set; }
        public bool Silent { get; set; }
        public int Type { get; set; }
        public int ErrorCode { get; set; }

        protected string ToYesNo(bool value) => value ? "yes" : "no";

        /// <summary>
        /// Maps the setup outcome code: 0 gives "success", 1 gives "cancel", and any other value,
        /// such as 2 or -1, gives "error".
        /// </summary>
        protected string ToInstallType(int value)
        {
            switch (value)
            {
                case 0:
                    return "success";
                case 1:
                    return "cancel";
                default:
                    return "error";
            }
        }
    }

    public class InstallTelemetryData : SetupTelemetryData
    {
        public bool Update { get; set; }
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Keys come from property names except "Error Code" and "time". The error code stays
        /// numeric, and Timestamp becomes Unix time via ServiceStack.Text's ToUnixTime.
        /// </summary>
        public Dictionary<string, object> ToProperties() =>
            new Dictionary<string, object>
            {
                {nameof(Silent), ToYesNo(Silent)},
                {nameof(Update), ToYesNo(Update)},
                {nameof(Type), ToInstallType(Type)},
                {"Error Code", ErrorCode},
                {"time", Timestamp.ToUnixTime()}
            };
    }

    public class UninstallTelemetryData : SetupTelemetryData
    {
        /// <summary>
        /// Same fields as the install properties, but without Update and time.
        /// </summary>
        public Dictionary<string, object> ToProperties() =>
            new Dictionary<string, object>
            {
                {nameof(Silent), ToYesNo(Silent)},
                {nameof(Type), ToInstallType(Type)},
                {"Error Code", ErrorCode}
            };
    }
}
