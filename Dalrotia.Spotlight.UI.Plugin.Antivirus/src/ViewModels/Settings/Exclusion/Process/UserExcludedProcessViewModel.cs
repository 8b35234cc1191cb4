/*
 * Wraps one user-excluded process for display, deriving its name, location, tooltips and
 * automation id from the process path converted to a DOS path. Every property is recomputed on
 * each read, and none of them raises a change notification. Removal is signalled through
 * ItemRemoved, which RemoveCommand raises with this item so that its owner can drop it.
 */
using System;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Dto;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Process
{
    internal class UserExcludedProcessViewModel : BindableBase, IItemViewModel
    {
        private readonly IPathUtils _pathUtils;
        private readonly IFilePath _filePath;
        private readonly UserExcludedProcess _model;

        public UserExcludedProcessViewModel(IPathUtils pathUtils, IFilePath filePath, UserExcludedProcess process)
        {
            _pathUtils = pathUtils;
            _filePath = filePath;
            _model = process;
            RemoveCommand = new DelegateCommand(() => ItemRemoved?.Invoke(this));
        }

        public string Name => _pathUtils.GetFileName(DosPath);
        public string NameTooltip => _pathUtils.GetFileNameTooltip(DosPath);
        public string Location => _pathUtils.GetLocation(DosPath);
        public string LocationTooltip => _pathUtils.GetLocationTooltip(DosPath);
        /// <summary>
        /// Lower-cased so the id does not depend on path casing. A null DOS path gives a null id
        /// instead of throwing.
        /// </summary>
        public string AutomationId => DosPath?.ToLower();
        public UserExcludedProcess Model => _model;

        public ICommand RemoveCommand { get; }

        private string DosPath => _filePath.GetDosPath(_model.Process);

        public event EventHandler<IItemViewModel> ItemRemoved;
    }
}
