/*
 * Sends the smart-scan product event for a set of findings. The payload provider turns the
 * findings into named properties. The base class then does the feature check, the wrapping and the
 * sending, with the smart-scan feature supplying the event name.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    [ExportEx(typeof(ISmartScanProductEventSender))]
    internal sealed class SmartScanProductEventSender : ProductEventSenderBase, ISmartScanProductEventSender
    {
        private readonly ISmartScanPayloadProvider _smartScanPayloadProvider;

        public SmartScanProductEventSender(ISmartScanFeature smartScanFeature, INcpServiceHost ncpService,
            ISmartScanPayloadProvider smartScanPayloadProvider)
            : base(smartScanFeature, ncpService)
        {
            _smartScanPayloadProvider = smartScanPayloadProvider;
        }

        public void Send(IReadOnlyCollection<Finding> findings)
        {
            // The payload is built even when the feature is disabled, because that check happens
            // inside SendEvent.
            var payload = _smartScanPayloadProvider.GetProperties(findings);
            SendEvent(payload);
        }
    }
}
