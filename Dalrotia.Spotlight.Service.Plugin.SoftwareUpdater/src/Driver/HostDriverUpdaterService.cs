using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions;
using DryIocAttributes;
using Newtonsoft.Json;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver
{
    /// <summary>
    /// Host side of the driver updater: scans and updates run in the background on the driver
    /// collector, and each ends with an event to the user interface, the product list or the
    /// update result as JSON.
    /// </summary>
    [ExportEx(typeof(IDriverUpdaterServiceBase))]
    public class HostDriverUpdaterService : HostBaseService, IDriverUpdaterServiceBase
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostDriverUpdaterService>(Component.SoftwareUpdater);
        private readonly Lazy<DriverUpdateCollector> _collector;
        private CancellationTokenSource _scanCancellation = new CancellationTokenSource();

        /// <summary>
        /// The collector opens a Windows Update session when it is made, so it is made on the first
        /// scan.
        /// </summary>
        public HostDriverUpdaterService(IHostCommunicationService communicationService, Lazy<DriverUpdateCollector> collector)
            : base(communicationService)
        {
            _collector = collector;
        }

        /// <summary>
        /// The client takes the events under the same contract; their names are the wire names.
        /// </summary>
        protected override Type ClientServiceType => typeof(IDriverUpdaterServiceBase);

        public event DriverUpdaterScanHandler DriverScanFinished;
        public event DriverUpdaterUpdateHandler DriverUpdateFinished;

        public DefaultResponse Scan()
        {
            var cancellation = _scanCancellation = new CancellationTokenSource();
            Task.Run(() =>
            {
                var response = new DriverUpdaterServiceScanResponseArgs { AllProductList = "[]" };
                try
                {
                    _collector.Value.Scan(cancellationToken: cancellation.Token);
                    response.AllProductList = JsonConvert.SerializeObject(_collector.Value.GetInstalledApplications());
                }
                catch (OperationCanceledException)
                {
                    response.IsCancelled = true;
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Driver scan failed");
                }

                SendEvent(nameof(DriverScanFinished), response);
            });
            return new DefaultResponse { Response = EResponse.Ok };
        }

        public DefaultResponse CancelScan()
        {
            _scanCancellation.Cancel();
            return new DefaultResponse { Response = EResponse.Ok };
        }

        /// <summary>
        /// A driver that cannot be updated is answered with a failed result that names it.
        /// </summary>
        public DefaultResponse UpdateDriver(DriverUpdaterServiceUpdateArgs args)
        {
            Task.Run(() =>
            {
                DriverUpdateResult result = null;
                try
                {
                    result = _collector.Value.UpdateDriverProduct(args.Guid);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Driver update failed for {Guid}", args.Guid);
                }

                result = result ?? new DriverUpdateResult
                {
                    FailedCount = 1,
                    UpdateInfos = new List<DriverUpdateInfo> { new DriverUpdateInfo { DriverHardwareId = args.Guid } }
                };
                SendEvent(nameof(DriverUpdateFinished), new DriverUpdaterServiceUpdateResponseArgs { Result = JsonConvert.SerializeObject(result) });
            });
            return new DefaultResponse { Response = EResponse.Ok };
        }
    }
}
