/*
 * Host-side service, exposed to clients as INcpTelemetryServiceClient, that records NCP telemetry
 * in two ways. Send builds a ping from the parameters of every injected IPingParamsProvider and
 * hands it to the stats reporter. MessageShown opens a session through IMessageSessionHost and
 * reports the show. MessageClosed reports the close reason under that session and then ends it.
 * Both message events take their base properties from INcpTelemetryPropertyProvider and prefix
 * caller properties with "dynamic_".
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dalrotia.Oxygen.StatReporter;
    using Dalrotia.Spotlight.Common.Communication.Host;
    using Dalrotia.Spotlight.Common.Communication.Interface;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Common.Interface.Notifications;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Utils.Notifications;
    using Dalrotia.Spotlight.Service.Core.Telemetry;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry.Ping;
    using global::DryIocAttributes;
    using Guard = Dalrotia.Common.Guards.Guard;

    [ExportEx(typeof(INcpTelemetryServiceHost), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class NcpTelemetryServiceHost : HostBaseService, INcpTelemetryServiceHost
    {
        private readonly IPingParamsProvider[] _paramsProviders;
        private readonly IMessageSessionHost _sessionHost;
        private readonly INcpTelemetryPropertyProvider _propertyProvider;
        private readonly IEventTracker _eventTracker;
        private readonly IStatsReporter _telemetry;

        public NcpTelemetryServiceHost(
            IHostCommunicationService communicationService,
            IStatsReporter telemetry,
            IPingParamsProvider[] paramsProviders,
            IMessageSessionHost sessionHost,
            INcpTelemetryPropertyProvider propertyProvider,
            IEventTracker eventTracker)
            : base(communicationService)
        {
            _telemetry = telemetry;
            _paramsProviders = paramsProviders;
            _sessionHost = sessionHost;
            _propertyProvider = propertyProvider;
            _eventTracker = eventTracker;
        }

        protected override Type ClientServiceType => typeof(INcpTelemetryServiceClient);

        /// <summary>
        /// Only MessageId is guarded. Provider maps are flattened into one list of pairs without
        /// merging, so if two providers return the same key, both pairs reach the ping. Null values
        /// are passed on unchanged.
        /// </summary>
        public void Send(NcpTelemetryArgs telemetry)
        {
            Guard.NotNullOrEmpty(telemetry.MessageId, nameof(NcpTelemetryArgs.MessageId));
            var parameters = _paramsProviders
                .SelectMany(provider => provider.GetParams(telemetry)).Select(kvp => (kvp.Key, kvp.Value))
                .ToList();

            var pingParams = new PingParams
            {
                ModuleId = "24101",
                ErrorId = 3,
                Params = parameters
            };
            // Fire-and-forget with immediate upload, kept for retry when it fails; the returned task
            // is not awaited.
            _telemetry.PingAsync(pingParams, saveOnFailure: true);
        }

        /// <summary>
        /// CreateOrUpdateSession throws on a null or blank MtsMessageId. It issues a fresh id even
        /// when the message was already shown in this context, so each show starts a new session.
        /// </summary>
        public void MessageShown(NcpMessageShownArgs args)
        {
            var sessionId = _sessionHost.CreateOrUpdateSession(args.MtsMessageId, args.DisplayContext);
            var message = GetNcpInProductMessage(sessionId.Id, args.MtsMessageId, args.DisplayContext, args.TelemetryProperties ?? new Dictionary<string, string>());
            _eventTracker.InProductMessageShown(message);
        }

        /// <summary>
        /// The session id is read before CloseSession so that the close event still carries it,
        /// with "N/A" when no session was open. A close reason that the converter maps to no
        /// command produces no event, but the session is closed either way.
        /// </summary>
        public void MessageClosed(NcpMessageClosedArgs args)
        {
            var sessionId = _sessionHost.GetSessionId(args.MtsMessageId, args.DisplayContext)
                .Select(x => x.Id).ValueOr("N/A");

            CloseReasonToCommandConverter.Convert(args.CloseReason).MatchSome(command =>
            {
                var message = GetNcpInProductMessage(sessionId, args.MtsMessageId, args.DisplayContext, new Dictionary<string, string>());
                _eventTracker.InProductMessageClicked(message, command);
            });

            _sessionHost.CloseSession(args.MtsMessageId, args.DisplayContext);
        }

        /// <summary>
        /// Caller properties get the "dynamic_" prefix so they cannot collide with the Id or Type
        /// keys. For example, a property named "Id" becomes "dynamic_Id", and no duplicate key
        /// reaches ToDictionary.
        /// </summary>
        private InProductMessage GetNcpInProductMessage(string sessionId, string messageId, Oxygen.Ncp.DisplayContext displayContext, IReadOnlyDictionary<string, string> properties)
        {
            var parameters = _propertyProvider.GetBaseProperties(messageId).Concat(
                        new Dictionary<string, string>
                        {
                            ["Id"] = sessionId,
                            ["Type"] = displayContext.ToString()
                        })
                    .Concat(properties.ToDictionary(p => $"dynamic_{p.Key}", p => p.Value))
                    .ToDictionary(x => x.Key, x => x.Value);

            return new InProductMessage(Trigger.Create("ncp", parameters));
        }
    }
}
