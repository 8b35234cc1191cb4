/*
 * Presents the allowed-process exclusions as one list of item view models, built from the model's
 * user-excluded processes followed by its behavior-based detection exclusions. Adding opens a
 * single-file picker for .exe files, stores the choice through the model and, on success, puts a
 * new item at the top. Each item's ItemRemoved event is routed back here: the model removal runs
 * first, and the item leaves the list only if it succeeded. Whenever the model reports a settings
 * change, or a delete-all succeeds, the whole list is rebuilt as a new collection.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DryIocAttributes;
using Prism.Commands;
using Prism.Mvvm;

using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Dto;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Process
{
    [ExportEx(typeof(IAllowedProcessesViewModel))]
    internal class AllowedProcessesViewModel : BindableBase, IAllowedProcessesViewModel
    {
        private readonly IPathUtils _pathUtils;
        private readonly IFilePath  _filePath;
        private readonly IAllowedProcessesModel _model;
        private readonly IOpenFileDialog _openFileDialog;
        private bool _isPopupOpen;
        private ObservableCollection<IItemViewModel> _items;

        public AllowedProcessesViewModel(
            IAllowedProcessesModel model,
            IOpenFileDialog openFileDialog,
            IPathUtils pathUtils,
            IFilePath filePath)
        {
            _model                = model;
            // Attached before the first LoadItems, so any later settings change rebuilds Items
            // from the model and discards the current item view models.
            _model.SettingsChanged += (s, e) => this.LoadItems();
            _openFileDialog       = openFileDialog;
            _pathUtils            = pathUtils;
            _filePath = filePath;
            AddUserExclusionCommand = new DelegateCommand(AddUserExclusion);
            // Only opens the popup; nothing in this class sets IsPopupOpen back to false.
            ManageListCommand = new DelegateCommand(() => { IsPopupOpen = true; });
            DeleteAllCommand = new DelegateCommand(DeleteAll);

            this.LoadItems();
        }

        public ObservableCollection<IItemViewModel> Items
        {
            get => _items;
            set => SetProperty(ref this._items, value);
        }

        public ICommand AddUserExclusionCommand
        {
            get;
        }

        public ICommand ManageListCommand
        {
            get;
        }

        public ICommand DeleteAllCommand
        {
            get;
        }

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set => SetProperty(ref _isPopupOpen, value);
        }

        private void AddUserExclusion()
        {
            _openFileDialog.KeepLastPath = true;
            _openFileDialog.MultiSelect = false;
            _openFileDialog.Filter = "(*.exe)|*.exe";

            // A cancelled or closed dialog (result false or null) adds nothing.
            if (_openFileDialog.ShowDialog() != true)
            {
                return;
            }
            
            string exePath = _openFileDialog.FileName;

            // On success the item view model is built locally from the path rather than reloaded.
            // It is subscribed to ItemRemoved so its remove command works like that of the loaded
            // items.
            if (_model.TryAddUserExcludedProcess(exePath))
            {
                var viewModel = new UserExcludedProcessViewModel(_pathUtils, _filePath, new UserExcludedProcess(){Process = exePath});
                viewModel.ItemRemoved += this.ItemRemoved;
                Items.Insert(0, viewModel);
            }
        }

        private void DeleteAll()
        {
            if (_model.TryDeleteAll())
            {
                // After a successful delete-all, the list is reloaded from the model rather than
                // cleared, so it shows whatever the service still returns.
                LoadItems();
            }
        }

        private void LoadItems()
        {
            var items = _model.GetUserExcludedProcesses().Select(x => new UserExcludedProcessViewModel(_pathUtils, _filePath, x)).Cast<IItemViewModel>();
            var bbdItems = _model.GetBehaviorBasedDetectionExclusions().Select(x => new BehaviorBasedDetectionExclusionViewModel(_pathUtils, _filePath, x)).Cast<IItemViewModel>();
            // Union keeps user exclusions before behavior-based ones and drops any item equal to
            // an earlier one. The array is materialized so that the handlers attached next belong
            // to the same instances placed in Items.
            var itemToBeDisplayed = items.Union(bbdItems).ToArray();
            itemToBeDisplayed.ForEach(x => x.ItemRemoved += this.ItemRemoved);
            // Assigning a new collection goes through SetProperty, so bindings see a property
            // change rather than collection-change events.
            Items = new ObservableCollection<IItemViewModel>(itemToBeDisplayed);
        }

        private void ItemRemoved(IItemViewModel item)
        {
            UserExcludedProcessViewModel excludedProcessItem = item as UserExcludedProcessViewModel;
            // Any item that is not a UserExcludedProcessViewModel is treated as a
            // BehaviorBasedDetectionExclusionViewModel, and its Model is sent to the
            // behavior-based removal.
            bool result = excludedProcessItem != null ? _model.TryRemoveUserExcludedProcess(excludedProcessItem.Model) : _model.TryRemoveBehaviorBasedDetectionExcludedProcess((item as BehaviorBasedDetectionExclusionViewModel).Model);

            if (result)
            {
                // Unsubscribing before removal means a removed item no longer reaches this
                // handler.
                item.ItemRemoved -= this.ItemRemoved;
                Items.Remove(item);
            }
        }
    }
}
