/*
 * Declares the contract for a driver scan that returns a list of products and can be cancelled,
 * and for updating one or several drivers, where each update yields a result.
 */
using Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Helper;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Services
{
    public interface IDriverUpdaterWorkflow
    {
        Task<List<Product>> StartScanAsync();

        void CancelScan();

        Task<DriverUpdateResult> StartUpdateSingleAsync(DriverListElement driver);

        Task<IEnumerable<DriverUpdateResult>> StartUpdateMultipleAsync(IEnumerable<DriverListElement> drivers);
    }
}
