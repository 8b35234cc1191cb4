/*
 * Display wrapper for one behavior-based detection exclusion. The model's process path is
 * converted to a DOS path and then split into a friendly name, a trimmed location and their
 * tooltips, while the parent path and the trigger text are shown alongside. Its remove command
 * only raises ItemRemoved; the owning list decides whether the item is actually removed.
 */
using System;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Dto;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Process
{
    internal class BehaviorBasedDetectionExclusionViewModel : BindableBase, IItemViewModel
    {
        private readonly IPathUtils _pathUtils;
        private readonly IFilePath _filePath;
        private readonly BehaviorBasedDetection _model;
        private bool _isExpanded;

        public BehaviorBasedDetectionExclusionViewModel(
            IPathUtils pathUtils,
            IFilePath filePath,
            BehaviorBasedDetection model)

        {
            _pathUtils = pathUtils;
            _filePath = filePath;
            _model = model;
            RemoveCommand = new DelegateCommand(() =>
            {
                ItemRemoved?.Invoke(this);
            });
        }

        /// <summary>
        /// Computed on every read from the current DOS path; nothing is cached.
        /// </summary>
        public string Name => _pathUtils.GetFileName(this.DosPath);

        public string NameTooltip => _pathUtils.GetFileNameTooltip(this.DosPath);

        public string Location => _pathUtils.GetLocation(this.DosPath);

        public string LocationTooltip => _pathUtils.GetLocationTooltip(this.DosPath);

        public string Parent => _filePath.GetDosPath(_model.Parent);

        private string DosPath => _filePath.GetDosPath(_model.Process);

        public string Trigger => _model.ExclusionInfo;

        public BehaviorBasedDetection Model => _model;

        /// <summary>
        /// SetProperty raises PropertyChanged only when the new value differs from the stored one.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public ICommand RemoveCommand
        {
            get;
        }

        public event EventHandler<IItemViewModel> ItemRemoved;
    }
}
