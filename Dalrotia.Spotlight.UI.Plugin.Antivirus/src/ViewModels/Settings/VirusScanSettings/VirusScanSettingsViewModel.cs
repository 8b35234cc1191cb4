using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.VirusScanSettings
{
    /// <summary>
    /// View model for the virus scan settings page: the on-demand scan settings of the service's
    /// VirusScanSettings provider. Each property is named after its setting; a setter writes
    /// straight to the service, and the field changes only when the write succeeds.
    /// </summary>
    [Export]
    [Reuse(ReuseType.Transient)]
    public class VirusScanSettingsViewModel : ViewModel
    {
        private const string SettingsProviderKey = "VirusScanSettings";

        private readonly ISettingsServiceClient _settingsServiceClient;
        private bool _onDemandScanAllFiles;
        private bool _onDemandScanArchives;
        private bool _onDemandScanArchivesIncludeMailBoxes;
        private bool _onDemandScanArchivesIncludeDiskImages;
        private bool _onDemandScanUsbNotifierEnabled;

        public VirusScanSettingsViewModel(ISettingsServiceClient settingsServiceClient)
        {
            _settingsServiceClient = settingsServiceClient;
            // The fields are set directly so that loading does not write back to the service.
            _onDemandScanAllFiles = GetSetting<bool>(nameof(OnDemandScanAllFiles));
            _onDemandScanArchives = GetSetting<bool>(nameof(OnDemandScanArchives));
            _onDemandScanArchivesIncludeMailBoxes = GetSetting<bool>(nameof(OnDemandScanArchivesIncludeMailBoxes));
            _onDemandScanArchivesIncludeDiskImages = GetSetting<bool>(nameof(OnDemandScanArchivesIncludeDiskImages));
            _onDemandScanUsbNotifierEnabled = GetSetting<bool>(nameof(OnDemandScanUsbNotifierEnabled));
        }

        public bool OnDemandScanAllFiles
        {
            get => _onDemandScanAllFiles;
            set => ChangedByUser(value, ref _onDemandScanAllFiles);
        }

        public bool OnDemandScanArchives
        {
            get => _onDemandScanArchives;
            set => ChangedByUser(value, ref _onDemandScanArchives);
        }

        public bool OnDemandScanArchivesIncludeMailBoxes
        {
            get => _onDemandScanArchivesIncludeMailBoxes;
            set => ChangedByUser(value, ref _onDemandScanArchivesIncludeMailBoxes);
        }

        public bool OnDemandScanArchivesIncludeDiskImages
        {
            get => _onDemandScanArchivesIncludeDiskImages;
            set => ChangedByUser(value, ref _onDemandScanArchivesIncludeDiskImages);
        }

        public bool OnDemandScanUsbNotifierEnabled
        {
            get => _onDemandScanUsbNotifierEnabled;
            set => ChangedByUser(value, ref _onDemandScanUsbNotifierEnabled);
        }

        private T GetSetting<T>(string name)
        {
            return _settingsServiceClient.GetSetting<T>(new GetSettingArgs
            {
                SettingsProviderKey = SettingsProviderKey,
                Name = name
            }).Value;
        }

        private void ChangedByUser<T>(T newValue, ref T target, [CallerMemberName] string property = "")
        {
            var response = _settingsServiceClient.SetSetting(new SetSettingArgs<T>
            {
                SettingsProviderKey = SettingsProviderKey,
                Name = property,
                Value = newValue
            }).Response;

            if (response == EResponse.Success)
            {
                target = newValue;
                RaisePropertyChanged(property);
            }
        }
    }
}
