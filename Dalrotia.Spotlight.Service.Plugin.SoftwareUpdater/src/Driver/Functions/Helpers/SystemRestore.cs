namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions.Helpers
{
    using System;
    using System.Linq;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Creates a system restore point through the SystemRestore WMI class.
    /// </summary>
    internal static class SystemRestore
    {
        /// <summary>
        /// The WMI call could not be made.
        /// </summary>
        private const int WmiFailed = -16;

        /// <summary>
        /// The System Restore client library is not on this system.
        /// </summary>
        private const int DllNotFound = -32;

        private const int NotAvailable = 0;

        private const int DeviceDriverInstall = 10;
        private const int BeginSystemChange = 100;

        /// <summary>
        /// Returns the sequence number of the new restore point (positive), -16 when WMI fails,
        /// -32 when srclient.dll is not found, and 0 when System Restore refuses the point.
        /// </summary>
        public static int CreateRestorePoint(string description)
        {
            var path = new StringBuilder(260);
            if (NativeMethods.SearchPath(null, "srclient.dll", null, path.Capacity, path, null) == 0)
            {
                return DllNotFound;
            }

            try
            {
                var scope = new ManagementScope(@"\\.\root\default");
                using (var systemRestore = new ManagementClass(scope, new ManagementPath("SystemRestore"), null))
                {
                    var parameters = systemRestore.GetMethodParameters("CreateRestorePoint");
                    parameters["Description"] = description;
                    parameters["RestorePointType"] = DeviceDriverInstall;
                    parameters["EventType"] = BeginSystemChange;
                    var result = systemRestore.InvokeMethod("CreateRestorePoint", parameters, null);
                    if (Convert.ToUInt32(result?["ReturnValue"]) != 0)
                    {
                        return NotAvailable;
                    }
                }

                using (var searcher = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT SequenceNumber FROM SystemRestore")))
                {
                    return searcher.Get().Cast<ManagementBaseObject>()
                        .Select(point => Convert.ToInt32(point["SequenceNumber"]))
                        .DefaultIfEmpty(NotAvailable)
                        .Max();
                }
            }
            catch (ManagementException)
            {
                return WmiFailed;
            }
            catch (COMException)
            {
                return WmiFailed;
            }
        }
    }
}
