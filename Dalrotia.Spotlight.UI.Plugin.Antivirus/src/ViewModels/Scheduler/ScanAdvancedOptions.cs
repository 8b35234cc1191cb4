/*
 * Drives the scan scheduler's advanced options: a button that expands into a combobox of the
 * Delete, Quarantine and Ignore actions. The constructor builds the three items, starts collapsed
 * and selects Delete. After that, setting ActionOnDetection picks the matching item through
 * SelectedItem, which raises ActionOnDetectionChanged for listeners, and expands the options for
 * any other action. The expand command is the other way to reach the expanded state. The two
 * visibility flags are always set as an opposite pair.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler
{
    public class ScanAdvancedOptions : ViewModel
    {
        private bool _isAdvancedOptionsButtonVisible;
        private bool _isComboboxVisible;
        private List<ActionOnDetectionViewModel> _availableActionsOnDetection;
        private ActionOnDetectionViewModel _selectedItem;

        public ScanAdvancedOptions(IEndpointProtectionInfo epInfo, ITelemetryServiceClient telemetry, ITranslator translation) : base(telemetry, translation)
        {
            // Fixed at construction from whether the protection SDK is installed. It has no
            // setter, so a later change in that state is not reflected here.
            IsVisible = epInfo.IsProtectionSdkInstalled;

            HideAdvancedOptions();

            ExpandAdvancedOptionsCommand = new DelegateCommand(ShowAdvancedOptions);

            // The ActionOnDetection setter searches this list, so the list must be filled before
            // the default is assigned below.
            AvailableActionsOnDetection = new List<ActionOnDetectionViewModel>
            {
                new ActionOnDetectionViewModel(AvScanActionOnDetection.Delete, telemetry, translation),
                new ActionOnDetectionViewModel(AvScanActionOnDetection.Quarantine, telemetry, translation),
                new ActionOnDetectionViewModel(AvScanActionOnDetection.Ignore, telemetry, translation),
            };
            // Delete is the default, and setting it leaves the options collapsed.
            ActionOnDetection = AvScanActionOnDetection.Delete;
        }

        public bool IsVisible { get; }

        public ICommand ExpandAdvancedOptionsCommand { get; }

        public event PropertyChangedEventHandler ActionOnDetectionChanged;

        public List<ActionOnDetectionViewModel> AvailableActionsOnDetection
        {
            get
            {
                return _availableActionsOnDetection;
            }

            set
            {
                SetProperty(ref _availableActionsOnDetection, value);
            }
        }

        public bool IsAdvancedOptionsButtonVisible
        {
            get
            {
                return _isAdvancedOptionsButtonVisible;
            }

            set
            {
                SetProperty(ref _isAdvancedOptionsButtonVisible, value);
            }
        }

        public bool IsComboboxVisible
        {
            get
            {
                return _isComboboxVisible;
            }

            set
            {
                SetProperty(ref _isComboboxVisible, value);
            }
        }

        public ActionOnDetectionViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            set
            {
                SetProperty(ref _selectedItem, value);
                // Raised on every assignment, even when SetProperty finds the same item and
                // changes nothing. The args name ActionOnDetection rather than SelectedItem, so
                // listeners read the enum value.
                ActionOnDetectionChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ActionOnDetection)));
            }
        }

        public AvScanActionOnDetection ActionOnDetection
        {
            // The constructor selects Delete, so this only throws NullReferenceException if a
            // caller later sets SelectedItem to null.
            get => SelectedItem.ActionOnDetection;
            set
            {
                // First throws InvalidOperationException for a value that has no item in
                // AvailableActionsOnDetection, and that includes after the list is replaced by one
                // lacking the value.
                SelectedItem = AvailableActionsOnDetection.First(x => x.ActionOnDetection == value);

                // A non-default action expands the options so the user can see it; choosing Delete
                // never collapses them again.
                if (value != AvScanActionOnDetection.Delete)
                {
                    ShowAdvancedOptions();
                }
            }
        }

        private void ShowAdvancedOptions()
        {
            // The button and the combobox are alternatives: the button disappears once the options
            // are expanded.
            IsAdvancedOptionsButtonVisible = false;
            IsComboboxVisible = true;
        }

        private void HideAdvancedOptions()
        {
            IsAdvancedOptionsButtonVisible = true;
            IsComboboxVisible = false;
        }
    }
}
