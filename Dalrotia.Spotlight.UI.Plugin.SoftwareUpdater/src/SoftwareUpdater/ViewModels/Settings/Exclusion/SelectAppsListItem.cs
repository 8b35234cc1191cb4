/*
 * A bindable row in an app-picker list: only IsSelected raises change notifications, while Icon,
 * Name and Id are plain properties that the UI is not told about when they change.
 */
using System.Windows.Media;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.Settings.Exclusion
{
    public class SelectAppsListItem : BindableBase
    {
        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            // Prism's SetProperty stores the value and raises PropertyChanged only when the new
            // value differs from the stored one.
            set => SetProperty(ref _isSelected, value);
        }

        public ImageSource Icon { get; set; }
        public string Name { get; set; }
        public ProductIdentifier Id { get; set; }
    }
}
