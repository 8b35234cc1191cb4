using System;
using System.Runtime.CompilerServices;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Services
{
    /// <summary>
    /// Client side of the service's driver updater; the host sends its events under the same
    /// contract, and they are raised from the host's messages.
    /// </summary>
    [ExportEx(typeof(IDriverUpdaterServiceBase))]
    public class DriverUpdaterServiceClient : ClientBaseService, IDriverUpdaterServiceBase
    {
        public DriverUpdaterServiceClient(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(IDriverUpdaterServiceBase);

        public event DriverUpdaterScanHandler DriverScanFinished;
        public event DriverUpdaterUpdateHandler DriverUpdateFinished;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultResponse UpdateDriver(DriverUpdaterServiceUpdateArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultResponse Scan()
        {
            return SendCommand<DefaultResponse>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultResponse CancelScan()
        {
            return SendCommand<DefaultResponse>();
        }
    }
}
