/*
 * Base for senders that publish an NCP product event through the service host. When the feature is
 * disabled, SendEvent only logs a warning. Otherwise it requires a non-null payload, converts it
 * to a JSON object and wraps it with the feature's event name in a CaptureProductEventCommand. It
 * then sends that as a callback command and logs the result and status from the reply. Derived
 * classes choose the feature and build the payload.
 */
using System.Collections.Generic;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Rest.Models;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging;
using Newtonsoft.Json.Linq;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    internal abstract class ProductEventSenderBase
    {
        private readonly INcpEbmFeature _feature;
        private readonly INcpServiceHost _ncpService;

        private readonly ILogger _logger = LoggerFactory.GetLogger<ProductEventSenderBase>();

        protected ProductEventSenderBase(INcpEbmFeature feature, INcpServiceHost ncpService)
        {
            _feature = feature;
            _ncpService = ncpService;
        }

        protected virtual void SendEvent(IReadOnlyDictionary<string, object> payload)
        {
            // The feature check comes before the null guard, so a null payload passes silently
            // while the feature is off.
            if (!_feature.IsEnabled())
            {
                _logger.Warning("Ncp EBM sender({EventName}) is not enabled", _feature.EventName);
                return;
            }

            Dalrotia.Common.Guards.Guard.NotNull(payload, nameof(payload));

            _logger.Debug("Sending NCP Product Event: {EventName}", _feature.EventName);

            var ncpRequest = new CaptureProductEventCommand
            {
                EventName = _feature.EventName,
                OptionalPayload = JObject.FromObject(payload)
            };

            var ncpResponse = _ncpService.SendCallbackCommand<ProductEventResponse>(
                new NcpSendCommandArgs { Message = ncpRequest });

            // Null-conditional access keeps logging working when the reply, its message, its
            // payload or the request status is missing.
            _logger.Debug("Product Event Response: result = {Result} status = {Status}",
                ncpResponse?.Message?.Result,
                ncpResponse?.Message?.Payload?.RequestStatus?.Status);
        }
    }
}
