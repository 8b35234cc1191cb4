/*
 * Holds a device's name, driver version, class and GUID as plain settable strings, with no
 * validation or conversion.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions.DeviceObjects
{
    public class WmiObject
    {
        #region Public Properties

        public string DeviceName { get; set; }

        public string DriverVersion { get; set; }

        public string DeviceClass { get; set; }

        public string GUID { get; set; }

        #endregion Public Properties
    }
}
