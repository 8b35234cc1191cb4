/*
 * Tracks one smart-scan step: the issue types it covers, whether it is shown, its state and its
 * overall progress. Progress for each issue type is kept in a dictionary guarded by a lock, so
 * reports may arrive from several threads. The step's Progress is the mean over all its issue
 * types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Steps
{
    public class ScanStep : BindableBase
    {
        private readonly Dictionary<IssueType, double> _issueTypeProgress;

        private readonly object _issueTypeProgressLockObject = new object();

        private ScanStepState _state;

        public ScanStep(IEnumerable<IssueType> issueTypes, bool isVisible)
        {
            IssueTypes = issueTypes.ToArray();
            IsVisible = isVisible;
            // Every issue type starts at 0; a duplicate issue type in the input would make
            // ToDictionary throw.
            _issueTypeProgress = IssueTypes.ToDictionary(issueType => issueType, issueType => 0d);
        }

        public object Icon { get; set; }

        public double Progress { get; private set; }

        public string TitleLocId { get; set; }

        public string FunFactLocId { get; set; }

        public ICollection<IssueType> IssueTypes { get; }

        public bool IsVisible { get; }

        public ScanStepState State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        public string Title => TranslationManager.Instance.Translate(TitleLocId);

        public void AddProgress(IssueType issueType, double progress)
        {
            lock (_issueTypeProgressLockObject)
            {
                // Taking the maximum means a lower, later report never moves an issue type back.
                // With two types at 0, reporting 80 for one gives Progress 40. An issue type not
                // in this step makes the indexer throw.
                _issueTypeProgress[issueType] = Math.Max(_issueTypeProgress[issueType], progress);
                Progress = _issueTypeProgress
                    .Select(item => item.Value)
                    .Average();
            }
        }

        public void Reset()
        {
            lock (_issueTypeProgressLockObject)
            {
                foreach (var issueType in IssueTypes)
                {
                    _issueTypeProgress[issueType] = 0;
                }

                Progress = 0;
            }
            State = ScanStepState.Idle;
        }

        public void RefreshTitle()
        {
            // Title is translated on every read, so raising the change makes bindings fetch a
            // fresh translation.
            RaisePropertyChanged(nameof(Title));
        }

        public void RefreshState()
        {
            RaisePropertyChanged(nameof(State));
        }
    }
}
