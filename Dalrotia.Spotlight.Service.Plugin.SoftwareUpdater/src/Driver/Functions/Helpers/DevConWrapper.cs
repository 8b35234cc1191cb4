namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Management;
    using System.Runtime.InteropServices;
    using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions.DeviceObjects;

    /// <summary>
    /// Lists the devices that have a driver installed, read from the signed-driver records of WMI,
    /// each with its readable class name and its class icon.
    /// </summary>
    internal class DevConWrapper
    {
        private readonly DriverClassMap _driverClassMap = new DriverClassMap();
        private readonly Dictionary<string, string> _classIcons = new Dictionary<string, string>();

        public List<SwuDeviceObject> GetInstalledDrivers()
        {
            var devices = new List<SwuDeviceObject>();
            using (var searcher = new ManagementObjectSearcher(
                       "SELECT DeviceName, FriendlyName, DriverVersion, DeviceClass, ClassGuid, HardWareID FROM Win32_PnPSignedDriver"))
            {
                foreach (var driver in searcher.Get())
                {
                    var wmiObject = new WmiObject
                    {
                        DeviceName = driver["DeviceName"] as string,
                        DriverVersion = driver["DriverVersion"] as string,
                        DeviceClass = driver["DeviceClass"] as string,
                        GUID = (driver["ClassGuid"] as string)?.Trim('{', '}').ToUpperInvariant()
                    };

                    devices.Add(new SwuDeviceObject
                    {
                        DeviceName = wmiObject.DeviceName,
                        DeviceVersion = wmiObject.DriverVersion,
                        DeviceClassGuid = wmiObject.GUID,
                        DeviceClass = GetClassName(wmiObject),
                        DeviceIconLarge = GetClassIcon(wmiObject.GUID),
                        FriendlyName = driver["FriendlyName"] as string,
                        HardwareId = driver["HardWareID"] as string
                    });
                }
            }

            return devices;
        }

        private string GetClassName(WmiObject wmiObject)
        {
            return wmiObject.GUID != null && _driverClassMap.GuidDictionary.TryGetValue(wmiObject.GUID, out var className)
                ? className
                : wmiObject.DeviceClass;
        }

        /// <summary>
        /// The large icon of the device setup class as a base64 PNG; null when the class has none.
        /// </summary>
        private string GetClassIcon(string classGuid)
        {
            if (classGuid == null || !Guid.TryParse(classGuid, out var guid))
            {
                return null;
            }

            if (!_classIcons.TryGetValue(classGuid, out var icon))
            {
                icon = LoadClassIcon(guid);
                _classIcons[classGuid] = icon;
            }

            return icon;
        }

        private static string LoadClassIcon(Guid classGuid)
        {
            if (!SetupDiLoadClassIcon(ref classGuid, out var iconHandle, IntPtr.Zero) || iconHandle == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                using (var icon = Icon.FromHandle(iconHandle))
                using (var bitmap = icon.ToBitmap())
                using (var stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Png);
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
            finally
            {
                DestroyIcon(iconHandle);
            }
        }

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiLoadClassIcon(ref Guid classGuid, out IntPtr largeIcon, IntPtr miniIconIndex);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr icon);
    }
}
