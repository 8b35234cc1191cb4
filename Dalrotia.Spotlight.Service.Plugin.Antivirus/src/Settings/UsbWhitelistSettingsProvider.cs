/*
 * Stores the USB device whitelist under the key "UsbWhitelist" as one JSON string in the global
 * settings, with SettingsProviderBase doing the storage. Reads deserialize that string into a list
 * of UsbDevice. Writes are add or remove commands that load the list, change it by serial number
 * and save the whole list back as JSON.
 */
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Settings;
using DryIocAttributes;
using Newtonsoft.Json;
using Serilog;
using SettingsMap = Dalrotia.Spotlight.Common.Utils.Settings.SettingsMap;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Settings
{
    [ExportEx("UsbWhitelist", typeof(ISettingsProvider))]
    class UsbWhitelistSettingsProvider: SettingsProviderBase
    {
        /// <summary>
        /// This is the only stored setting. Its default "[]" makes the first read give an empty
        /// list.
        /// </summary>
        private static readonly SettingsMap SettingsMap = new SettingsMap
        {
            ["WhitelistedUsbDevices"] = new SettingInfo
            {
                DefaultValue = "[]"
            }
        };

        public override string Key => "UsbWhitelist";

        public UsbWhitelistSettingsProvider(IGlobalSettings settings)
            : base(settings, SettingsMap, SettingsSections.UsbWhitelist)
        {
        }

        /// <summary>
        /// The whitelist is read from the base class as a JSON string and deserialized, so T must
        /// accept a List&lt;UsbDevice&gt;. Any other name goes straight to the base class.
        /// </summary>
        public override T GetSetting<T>(string name)
        {
            if (name == "WhitelistedUsbDevices")
            {
                return (T)(object)JsonConvert.DeserializeObject<List<UsbDevice>>(base.GetSetting<string>(name));
            }
            return base.GetSetting<T>(name);
        }

        /// <summary>
        /// The whole list is read before value is checked, then changed in memory and saved back in
        /// full.
        /// </summary>
        public override bool SetSetting<T>(string name, T value)
        {
            var whitelist = GetSetting<List<UsbDevice>>("WhitelistedUsbDevices");
            // If value is not a UsbDevice, a warning is logged and true is returned without saving
            // anything.
            if (!(value is UsbDevice usbDevice))
            {
                _logger.Warning($"Failed to add USB device to whitelist. Invalid USB device info provided.");
                return true;
            }

            switch (name)
            {
                case "AddWhitelistedUsb":
                    // Devices are matched by SerialNumber. A match only gets its VolumeName
                    // replaced, and otherwise the device is appended, so adds never create a
                    // second entry for one serial.
                    whitelist.FirstOrNone(device => device.SerialNumber == usbDevice.SerialNumber)
                        .Match(
                            some =>
                            {
                                some.VolumeName = usbDevice.VolumeName;
                            },
                            () =>
                            {
                                whitelist.Add(usbDevice);
                            });
                    break;
                case "RemoveWhitelistedUsb":
                    // Removes every entry with that serial. If none match, the unchanged list is
                    // still saved.
                    whitelist.RemoveAll(device => device.SerialNumber == usbDevice.SerialNumber);
                    break;
                default:
                    // An unknown name logs a warning and returns true without saving.
                    _logger.Warning($"Invalid setting name for USB whitelist.");
                    return true;
            }

            // Saves the changed list back under the stored name, and the base class result becomes
            // the return value.
            string updatedWhitelist = JsonConvert.SerializeObject(whitelist);
            return base.SetSetting("WhitelistedUsbDevices", updatedWhitelist);
        }

        private readonly ILogger _logger = LoggerFactory.GetLogger<UsbWhitelistSettingsProvider>();
    }
}
