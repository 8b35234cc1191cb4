using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Helper;
using DryIocAttributes;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Services
{
    /// <summary>
    /// The driver updater pages' calls to the service: each call completes with the event the
    /// service answers it with. A scan the service cannot start or that was cancelled gives no
    /// drivers; updates run one after another.
    /// </summary>
    [ExportEx(typeof(IDriverUpdaterWorkflow))]
    internal class DriverUpdaterWorkflow : IDriverUpdaterWorkflow
    {
        private readonly IDriverUpdaterServiceBase _driverUpdaterService;

        public DriverUpdaterWorkflow(IDriverUpdaterServiceBase driverUpdaterService)
        {
            _driverUpdaterService = driverUpdaterService;
        }

        public Task<List<Product>> StartScanAsync()
        {
            var finished = new TaskCompletionSource<List<Product>>();
            DriverUpdaterScanHandler handler = null;
            handler = (sender, e) =>
            {
                _driverUpdaterService.DriverScanFinished -= handler;
                finished.TrySetResult(e.IsCancelled ? new List<Product>() : JsonConvert.DeserializeObject<List<Product>>(e.AllProductList));
            };
            _driverUpdaterService.DriverScanFinished += handler;

            if (_driverUpdaterService.Scan().Response != EResponse.Ok)
            {
                _driverUpdaterService.DriverScanFinished -= handler;
                finished.TrySetResult(new List<Product>());
            }

            return finished.Task;
        }

        public void CancelScan()
        {
            _driverUpdaterService.CancelScan();
        }

        public Task<DriverUpdateResult> StartUpdateSingleAsync(DriverListElement driver)
        {
            var finished = new TaskCompletionSource<DriverUpdateResult>();
            DriverUpdaterUpdateHandler handler = null;
            handler = (sender, e) =>
            {
                _driverUpdaterService.DriverUpdateFinished -= handler;
                finished.TrySetResult(JsonConvert.DeserializeObject<DriverUpdateResult>(e.Result));
            };
            _driverUpdaterService.DriverUpdateFinished += handler;

            if (_driverUpdaterService.UpdateDriver(new DriverUpdaterServiceUpdateArgs { Guid = driver.UID }).Response != EResponse.Ok)
            {
                _driverUpdaterService.DriverUpdateFinished -= handler;
                finished.TrySetResult(new DriverUpdateResult
                {
                    FailedCount = 1,
                    UpdateInfos = new List<DriverUpdateInfo> { new DriverUpdateInfo { DriverHardwareId = driver.UID } }
                });
            }

            return finished.Task;
        }

        public async Task<IEnumerable<DriverUpdateResult>> StartUpdateMultipleAsync(IEnumerable<DriverListElement> drivers)
        {
            var results = new List<DriverUpdateResult>();
            foreach (var driver in drivers)
            {
                results.Add(await StartUpdateSingleAsync(driver));
            }

            return results;
        }
    }
}
