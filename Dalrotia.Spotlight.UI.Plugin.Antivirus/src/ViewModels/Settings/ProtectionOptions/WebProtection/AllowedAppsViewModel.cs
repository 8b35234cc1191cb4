using System.Collections.ObjectModel;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    /// <summary>
    /// The applications whose traffic web protection lets through, kept by the settings service
    /// as a list of full paths.
    /// </summary>
    public class AllowedAppsViewModel : ViewModel
    {
        private readonly ISettingsListFacade _allowedApps;
        private ObservableCollection<string> _apps;

        public AllowedAppsViewModel(ISettingsListFacade allowedApps)
        {
            _allowedApps = allowedApps;
            _allowedApps.SettingsChanged += (sender, args) => LoadApps();

            AddAppCommand = new DelegateCommand<string>(AddApp);
            LoadApps();
        }

        public ObservableCollection<string> Apps
        {
            get => _apps;
            private set => SetProperty(ref _apps, value);
        }

        /// <summary>
        /// The parameter is the full path of the application to allow.
        /// </summary>
        public ICommand AddAppCommand { get; }

        /// <summary>
        /// The path is shown only once the service has stored it.
        /// </summary>
        private void AddApp(string path)
        {
            if (_allowedApps.Add(path).Response != EResponse.Success)
            {
                Logger.Error("Unable to add {Path} to the allowed applications", path);
                return;
            }

            Apps.Add(path);
        }

        /// <summary>
        /// A failed read shows an empty list.
        /// </summary>
        private void LoadApps()
        {
            var response = _allowedApps.Get();
            Apps = new ObservableCollection<string>(response.Response == EResponse.Success && response.Value != null
                ? response.Value
                : new System.Collections.Generic.List<string>());
        }
    }
}
