/*
 * Host-side endpoint that answers client calls by delegating to IOpswatCoordinator. It turns the
 * coordinator's true/false start results into DefaultResponse codes and always reports Ok for
 * queries. Coordinator status changes are wrapped in StatusChangedArgs and raised on
 * StatusChanged, and a handler wired in the constructor pushes them to the client through
 * SendEvent under the client interface's event names.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    using System;
    using Dalrotia.Spotlight.Common.Communication.Host;
    using Dalrotia.Spotlight.Common.Communication.Interface;
    using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater.OpswatSdk;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater.OpswatSdk;
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
    using DryIocAttributes;

    [ExportEx(typeof(IOpswatSdkServiceHost))]
    internal class HostOpswatSdkService : HostBaseService, IOpswatSdkServiceHost
    {
        private readonly IOpswatCoordinator _coordinator;

        public HostOpswatSdkService(IHostCommunicationService communicationService, IOpswatCoordinator coordinator)
            : base(communicationService)
        {
            _coordinator = coordinator;
            HostCommunicationService.IsStrictEventOrdering = true;
            // Hooking the events to SendEvent means that raising them locally also sends them
            // across to the client.
            StatusChanged += (sender, args) => SendEvent(nameof(IOpswatSdkServiceClient.StatusChanged), args);
            LastUpdateAttemptTimestampChanged += (sender, args) => SendEvent(nameof(IOpswatSdkServiceClient.LastUpdateAttemptTimestampChanged), args);
            // Each incoming API call from the communication service is re-raised as
            // ApiMethodCalling, with this service as sender and empty args.
            communicationService.ApiMethodCalling += (sender, args) => ApiMethodCalling?.Invoke(this, EventArgs.Empty);
            // The coordinator reports a bare Status, which is wrapped here so the client receives
            // it as StatusChangedArgs.
            coordinator.StatusChanged += (sender, args) =>
            {
                StatusChanged?.Invoke(this, new StatusChangedArgs { Status = args });
            };
        }

        public event EventHandler<StatusChangedArgs> StatusChanged;

        public event EventHandler<LastUpdateAttemptChangedArgs> LastUpdateAttemptTimestampChanged;

        public event EventHandler<EventArgs> ApiMethodCalling;

        protected override Type ClientServiceType => typeof(IOpswatSdkServiceClient);

        public DefaultResponse InitiateScan(InitiateScanArgs args)
        {
            // The scan itself runs in the background, so Ok only means it was started; false means
            // another scan or update holds the coordinator.
            return _coordinator.InitiateScan(args.Timeout)
                ? DefaultResponse.Ok
                : new DefaultResponse { Response = EResponse.RequestAlreadyInProgress };
        }

        public DefaultResponse InitiateUpdate(InitiateUpdateArgs args)
        {
            return _coordinator.InitiateUpdate(args.ProductId)
                ? DefaultResponse.Ok
                : new DefaultResponse { Response = EResponse.RequestAlreadyInProgress };
        }

        public ScanResultResponse GetLastScanResult()
        {
            // This is always Ok; Result may hold nothing when no scan has succeeded yet.
            return new ScanResultResponse
            {
                Response = EResponse.Ok,
                Result = _coordinator.GetLastScanResult()
            };
        }

        public OpswatSdkStatusResponse GetStatus()
        {
            return new OpswatSdkStatusResponse
            {
                Response = EResponse.Ok,
                Status = _coordinator.GetStatus()
            };
        }
    }
}
