/*
 * Handles the notification raised when an external drive is detected. It can start an antivirus
 * scan of the drive, open virus-scan settings, or close. When the drive has a serial number, the
 * user can also choose to whitelist the device. That choice is written into the message's trigger
 * parameters and, when chosen, sent to the settings service as a USB whitelist entry. Both closing
 * and scanning run the whitelist step first. Scan calls base.RequestClose directly, so the step
 * runs only once.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    internal class ExternalDriveDetectedViewModel : BuiltinContentViewModel, IBuiltinContentViewModel
    {
        /// <summary>
        /// Key under which the whitelist choice is written into the trigger parameters.
        /// </summary>
        private const string WhiteListTrackingProperty = "whitelist_device";

        private readonly string _scanRootPath;
        private readonly string _volumeName;
        private readonly string _scanName;
        private readonly string _serialNumber;
        private readonly ITranslationManager _translation;
        private readonly ISettingsServiceClient _settingsServiceClient;
        private bool _shouldWhitelistDevice;

        public ExternalDriveDetectedViewModel(string scanRootPath, string volumeName, string scanName,
                                              string serialNumber, ISettingsServiceClient settingsServiceClient,
                                              ITranslationManager translation,
                                              IWindowPositioner windowPositioner, INotificationModel model) :
            base(windowPositioner, model, string.IsNullOrEmpty(serialNumber) ? 330 : 380)
        {
            _settingsServiceClient = settingsServiceClient;
            _scanRootPath = scanRootPath;
            _volumeName = volumeName;
            _scanName = scanName;
            _serialNumber = serialNumber;
            _translation = translation;
        }

        public bool IsSerialNumberAvailable => !string.IsNullOrEmpty(_serialNumber);

        public bool ShouldWhitelistDevice
        {
            get => _shouldWhitelistDevice;
            set => SetProperty(ref _shouldWhitelistDevice, value);
        }

        public string ScanName => _scanName;

        public string Title => ProductDefinitions.CompanyName + " - " + _translation.Translate("NotificationTitleVirusScans");
        public string Subtitle => _translation.Translate("NotificationUsbScanningTitle");

        /// <summary>
        /// Each read of these command properties builds a new command object.
        /// </summary>
        public ICommand GoToSettingsCommand => new AsyncCommand(GoToSettings);
        public ICommand ScanCommand => new AsyncCommand(Scan);
        public NotificationType NotificationType => NotificationType.Critical;
        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);
        public ICommand CloseCommand => new DelegateCommand(RequestClose);

        /// <summary>
        /// Closing still records the whitelist choice and applies it before CloseRequested is
        /// raised.
        /// </summary>
        protected override void RequestClose()
        {
            WhitelistDevice();
            base.RequestClose();
        }

        private async Task GoToSettings()
        {
            await Model.ShowSettingsVirusScanAsync(Message);
        }

        private async Task Scan()
        {
            WhitelistDevice();
            await Model.StartAvScanAsync(Message, _scanRootPath, _volumeName, _scanName);
            // Calls the base directly; the override would run WhitelistDevice again and send the
            // whitelist setting a second time.
            base.RequestClose();
        }

        private void WhitelistDevice()
        {
            // Without a serial number nothing is recorded or whitelisted, and Message is not
            // touched.
            if (!IsSerialNumberAvailable)
            {
                return;
            }

            // Stores "True" or "False" from bool.ToString, whether or not the device is
            // whitelisted. This requires Message and its Trigger to be set by this point.
            Message.Trigger.Parameters[WhiteListTrackingProperty] = _shouldWhitelistDevice.ToString();

            if (_shouldWhitelistDevice)
            {
                // Sends the volume name and serial number to the settings service under the
                // UsbWhitelist provider key.
                _settingsServiceClient.SetSetting(new SetSettingArgs<UsbDevice>
                                                    {
                                                        Name = "AddWhitelistedUsb",
                                                        Value = new UsbDevice {VolumeName = _volumeName, SerialNumber = _serialNumber},
                                                        SettingsProviderKey = "UsbWhitelist"
                                                    });
            }
        }
    }
}
