/*
 * Client-side proxy for Opswat SDK scan and update requests, which it forwards to the host service
 * registered as IOpswatSdkServiceHost over a self-hosted communication channel. The constructor
 * turns on strict event ordering and sets a retry policy on the communication service before
 * storing it. Scan and update requests go out through the SendCommand helper with their arguments.
 * The status and last-result queries carry no arguments and go through SendCommandOnlyIfConnected,
 * where a configuration flag decides whether a connection may be opened just to answer them.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    using System;
    using System.Runtime.CompilerServices;
    using Dalrotia.Spotlight.Common.Communication;
    using Dalrotia.Spotlight.Common.Communication.Client;
    using Dalrotia.Spotlight.Common.Communication.PipeRpc.Retries;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater.OpswatSdk;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater.OpswatSdk;
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
    using Dalrotia.Spotlight.Common.Utils.Timer;
    using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Communication;
    using DryIocAttributes;

    [ExportEx(typeof(IOpswatSdkServiceClient))]
    internal class ClientOpswatSdkService : ClientBaseService, IOpswatSdkServiceClient
    {
        private readonly IClientSelfHostedCommunicationService _communicationService;
        private readonly ISwuCommunicationConfiguration _configuration;

        public ClientOpswatSdkService(IClientSelfHostedCommunicationService communicationService, IDelayAwaiterFactory delayAwaiterFactory, ISwuCommunicationConfiguration configuration)
            : base(communicationService)
        {
            // The host side also turns on strict event ordering, so both ends of the channel use
            // the same setting.
            communicationService.IsStrictEventOrdering = true;
            // Failed calls are retried through a DelayedRetryPolicy built with 2 and a constant
            // 500 ms delay from the injected factory.
            communicationService.RetryPolicy = new DelayedRetryPolicy(2, delayAwaiterFactory.CreateConstantDelay(TimeSpan.FromMilliseconds(500)));
            _communicationService = communicationService;
            _configuration = configuration;
        }

        /// <summary>
        /// The host raises its events under the names nameof(IOpswatSdkServiceClient.StatusChanged)
        /// and nameof(IOpswatSdkServiceClient.LastUpdateAttemptTimestampChanged), which match these
        /// members.
        /// </summary>
        public event EventHandler<StatusChangedArgs> StatusChanged;

        public event EventHandler<LastUpdateAttemptChangedArgs> LastUpdateAttemptTimestampChanged;

        /// <summary>
        /// Both the SendCommand helper and SendCommandOnlyIfConnected below use this type to
        /// address the host.
        /// </summary>
        protected override Type HostServiceType => typeof(IOpswatSdkServiceHost);

        public DefaultResponse InitiateScan(InitiateScanArgs args)
        {
            // nameof keeps the command name tied to the host interface member, so renaming that
            // member updates the name sent here.
            return SendCommand<DefaultResponse>(args, nameof(IOpswatSdkServiceHost.InitiateScan));
        }

        public DefaultResponse InitiateUpdate(InitiateUpdateArgs args)
        {
            return SendCommand<DefaultResponse>(args, nameof(IOpswatSdkServiceHost.InitiateUpdate));
        }

        public ScanResultResponse GetLastScanResult()
        {
            // CallerMemberName fills in "GetLastScanResult", which must match the host method of
            // the same name.
            return SendCommandOnlyIfConnected<ScanResultResponse>();
        }

        public OpswatSdkStatusResponse GetStatus()
        {
            return SendCommandOnlyIfConnected<OpswatSdkStatusResponse>();
        }

        /// <summary>
        /// The method name comes from the caller, so this helper may only be called from members
        /// named exactly like their host counterparts.
        /// </summary>
        private T SendCommandOnlyIfConnected<T>([CallerMemberName] string methodName = null)
            where T : DefaultResponse, new()
        {
            // When AlwaysConnectOnSendCommand is true, the command is sent even if no connection
            // exists yet; otherwise the OnlyIfConnected variant of the communication service is
            // used. Either way the request carries an empty DefaultArgs.
            return _configuration.AlwaysConnectOnSendCommand
                ? _communicationService.SendCommand<T>(HostServiceType, HostServiceRegistrationName, methodName, new DefaultArgs())
                : _communicationService.SendCommandOnlyIfConnected<T>(HostServiceType, HostServiceRegistrationName, methodName, new DefaultArgs());
        }
    }
}
