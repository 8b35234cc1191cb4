/*
 * Backs the HTTPS scanning switch in web protection settings, reading HttpsScanningEnabled from
 * the WebProtection provider once at construction. Turning the switch on writes the setting at
 * once. Turning it off only opens a confirmation popup, and the write to false happens when
 * SwitchOffConfirmedCommand runs. Writes go through SetSettingAndUpdateProperty, which changes the
 * local value only when the service answers Success, and each write attempt is followed by a
 * notification for the toggle text.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    public class HttpsToggleViewModel : ViewModel
    {
        private readonly ISettingsServiceClient _client;
        private bool _isHttpsScanningEnabled;
        private bool _confirmationPopupOpen;

        public HttpsToggleViewModel(ISettingsServiceClient client)
        {
            _client = client;

            _isHttpsScanningEnabled = GetSetting<bool>("HttpsScanningEnabled");

            LanguageDependentProperties.Add(nameof(HttpsScanningToggleText));
        }

        public bool IsHttpsScanningEnabled
        {
            get => _isHttpsScanningEnabled;
            set
            {
                // Assigning false does not change the stored value; it stays true until the
                // confirmation command disables it.
                if (value)
                {
                    SetSettingAndUpdateProperty(ref _isHttpsScanningEnabled, value,
                        nameof(IsHttpsScanningEnabled), "HttpsScanningEnabled");
                    RaisePropertyChanged(nameof(HttpsScanningToggleText));
                }
                else
                {
                    ConfirmationPopupOpen = true;
                }
            }
        }

        public string HttpsScanningToggleText => IsHttpsScanningEnabled
            ? Translation.Translate("SettingsWebProtectionHttpsScanningToggleOn")
            : Translation.Translate("SettingsWebProtectionHttpsScanningToggleOff");

        public bool ConfirmationPopupOpen
        {
            get => _confirmationPopupOpen;
            set => SetProperty(ref _confirmationPopupOpen, value);
        }

        public DelegateCommand SwitchOffConfirmedCommand => new DelegateCommand(DisableHttpsScanning);

        private void DisableHttpsScanning()
        {
            SetSettingAndUpdateProperty(ref _isHttpsScanningEnabled, false, nameof(IsHttpsScanningEnabled),
                "HttpsScanningEnabled");
            RaisePropertyChanged(nameof(HttpsScanningToggleText));
            // The popup is closed after the write attempt whether or not the write succeeded.
            ConfirmationPopupOpen = false;
        }

        private T GetSetting<T>(string settingName)
        {
            return _client.GetSetting<T>(new GetSettingArgs
            {
                Name = settingName,
                SettingsProviderKey = "WebProtection"
            }).Value;
        }

        /// <summary>
        /// On a non-success response neither the storage field nor the property notification is
        /// updated, so the previous value remains.
        /// </summary>
        private void SetSettingAndUpdateProperty<T>(ref T storage, T value, string propertyName, string settingName)
        {
            var response = _client.SetSetting(new SetSettingArgs<T>()
            {
                SettingsProviderKey = "WebProtection",
                Name = settingName,
                Value = value
            });

            if (response.Response == EResponse.Success)
            {
                SetProperty(ref storage, value, propertyName);
            }
        }
    }
}
