/*
 * Starts driver scans and updates and can cancel a scan. These calls return only a
 * DefaultResponse; scan and update results travel as the args of DriverScanFinished and
 * DriverUpdateFinished, typed by the two delegates declared here. Subscribe before starting so the
 * result is not missed.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public delegate void DriverUpdaterScanHandler(object sender, DriverUpdaterServiceScanResponseArgs e);

    public delegate void DriverUpdaterUpdateHandler(object sender, DriverUpdaterServiceUpdateResponseArgs e);

    public interface IDriverUpdaterServiceBase
    {
        event DriverUpdaterScanHandler DriverScanFinished;
        event DriverUpdaterUpdateHandler DriverUpdateFinished;

        DefaultResponse UpdateDriver(DriverUpdaterServiceUpdateArgs args);
        DefaultResponse Scan();
        DefaultResponse CancelScan();
    }
}
