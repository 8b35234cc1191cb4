using System.Collections.Generic;
using System.Windows.Media;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Helper
{
    /// <summary>
    /// One row of the driver list: a scanned driver, whether it is outdated, checked for the bulk
    /// update or being updated, and the device class it is grouped under.
    /// </summary>
    public class DriverListElement : BindableBase
    {
        /// <summary>
        /// Translation key of each device class name the driver scan reports; a class not listed
        /// is shown as unknown.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> GroupTypeKeys = new Dictionary<string, string>
        {
            { "Battery Devices", "DriverUpdater_Dev_Battery" },
            { "Biometric Device", "DriverUpdater_Dev_Biometric" },
            { "Bluetooth Devices", "DriverUpdater_Dev_Bluetooth" },
            { "CD-ROM Drives", "DriverUpdater_Dev_CD" },
            { "Disk Drives", "DriverUpdater_Dev_Disk" },
            { "Display Adapters", "DriverUpdater_Dev_Display" },
            { "Floppy Disk Controllers", "DriverUpdater_Dev_FlopCont" },
            { "Floppy Disk Drives", "DriverUpdater_Dev_FlopDri" },
            { "Global Positioning System/Global Navigation Satellite System", "DriverUpdater_Dev_NavSat" },
            { "Hard Disk Controllers", "DriverUpdater_Dev_HardDiskCont" },
            { "Human Interface Devices (HID)", "DriverUpdater_Dev_HID" },
            { "Imaging Device", "DriverUpdater_Dev_ImgDev" },
            { "IrDA Devices", "DriverUpdater_Dev_IRDA" },
            { "Keyboard", "DriverUpdater_Dev_Keyboard" },
            { "Media Changers", "DriverUpdater_Dev_MedChange" },
            { "Memory Technology Driver", "DriverUpdater_Dev_MemTechDriver" },
            { "Modem", "DriverUpdater_Dev_Modem" },
            { "Monitor", "DriverUpdater_Dev_Monitor" },
            { "Mouse", "DriverUpdater_Dev_Mouse" },
            { "Multifunction Devices", "DriverUpdater_Dev_MulDev" },
            { "Multimedia", "DriverUpdater_Dev_Multimedia" },
            { "Multiport Serial Adapters", "DriverUpdater_Dev_MultSerAdat" },
            { "Network Adapter", "DriverUpdater_Dev_NetAdap" },
            { "Network Client", "DriverUpdater_Dev_NetCli" },
            { "Network Service", "DriverUpdater_Dev_NetService" },
            { "Network Transport", "DriverUpdater_Dev_NetTransp" },
            { "PCI SSL Accelerator", "DriverUpdater_Dev_PCIAcc" },
            { "PCMCIA Adapters", "DriverUpdater_Dev_PCMCIA" },
            { "Ports (COM & LPT ports)", "DriverUpdater_Dev_Ports" },
            { "Printers", "DriverUpdater_Dev_Printers" },
            { "Printers, Bus-specific class drivers", "DriverUpdater_Dev_PrintersBus" },
            { "Processors", "DriverUpdater_Dev_Processors" },
            { "SCSI and RAID Controllers", "DriverUpdater_Dev_SCSI" },
            { "Sensors", "DriverUpdater_Dev_Sensors" },
            { "Smart Card Readers", "DriverUpdater_Dev_SmartCard" },
            { "Storage Volumes", "DriverUpdater_Dev_StorageVol" },
            { "System Devices", "DriverUpdater_Dev_SysDev" },
            { "Tape Drives", "DriverUpdater_Dev_TapeDri" },
            { "USB Device", "DriverUpdater_Dev_USB" },
            { "Windows CE USB ActiveSync Devices", "DriverUpdater_Dev_WinUSBActSync" },
            { "Windows Portable Devices (WPD)", "DriverUpdater_Dev_WPD" },
            { "Windows SideShow", "DriverUpdater_Dev_Slide" },
            { "Adapter", "DriverUpdater_Dev_Adapter" },
            { "APM", "DriverUpdater_Dev_APM" },
            { "Computer", "DriverUpdater_Dev_Computer" },
            { "Decoders", "DriverUpdater_Dev_Decoder" },
            { "Host-side IEEE 1394 Kernel Debugger Support", "DriverUpdater_Dev_HSKD" },
            { "IEEE 1394 IP Network Enumerator", "DriverUpdater_Dev_IPNetwork" },
            { "No driver", "DriverUpdater_Dev_NoDri" },
            { "Non-Plug and Play Drivers", "DriverUpdater_Dev_NonPlug" },
            { "Other Devices", "DriverUpdater_Dev_Other" },
            { "Printer Upgrade", "DriverUpdater_Dev_PrinterUp" },
            { "Sound", "DriverUpdater_Dev_Sound" },
            { "Storage Volume Snapshots", "DriverUpdater_Dev_StorageVolSnap" },
            { "USB Bus Devices (hubs and host controllers)", "DriverUpdater_Dev_USBBus" },
            { "Printer Queues", "DriverUpdater_Dev_PrinterQ" },
            { "Security Devices", "DriverUpdater_Dev_SecDev" },
            { "Audio Input And Outputs", "DriverUpdater_Dev_Audio" }
        };

        private const string UnknownGroupTypeKey = "DriverUpdater_Dev_Unknown";

        private bool _isOutdated;
        private bool _isChecked;
        private bool _isUpdating;
        private bool _wasUpdatedInThisSession;
        private string _groupTypeId;

        public string Title { get; set; }

        public string CurrentVersion { get; set; }

        public ImageSource Icon { get; set; }

        /// <summary>
        /// The driver's hardware id, which the update results name.
        /// </summary>
        public string UID { get; set; }

        /// <summary>
        /// The device class name the driver scan reports.
        /// </summary>
        public string GroupTypeID
        {
            get => _groupTypeId;
            set
            {
                _groupTypeId = value;
                UpdateLanguage();
            }
        }

        /// <summary>
        /// The device class in the current language; the list groups by it when all drivers are
        /// shown.
        /// </summary>
        public string GroupType { get; private set; }

        public bool IsOutdated
        {
            get => _isOutdated;
            set => SetProperty(ref _isOutdated, value);
        }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }

        public bool IsUpdating
        {
            get => _isUpdating;
            set => SetProperty(ref _isUpdating, value);
        }

        public bool WasUpdatedInThisSession
        {
            get => _wasUpdatedInThisSession;
            set => SetProperty(ref _wasUpdatedInThisSession, value);
        }

        /// <summary>
        /// Translates the device class again, after the language has changed.
        /// </summary>
        public void UpdateLanguage()
        {
            var key = _groupTypeId != null && GroupTypeKeys.TryGetValue(_groupTypeId, out var groupTypeKey)
                ? groupTypeKey
                : UnknownGroupTypeKey;
            GroupType = TranslationManager.Instance.Translate(key);
            RaisePropertyChanged(nameof(GroupType));
        }
    }
}
