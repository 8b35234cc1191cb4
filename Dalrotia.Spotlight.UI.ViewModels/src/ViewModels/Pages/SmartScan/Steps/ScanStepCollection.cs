using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Steps
{
    public class ScanStepCollection : IReadOnlyCollection<ScanStep>
    {
        private readonly IReadOnlyList<ScanStep> _steps;
        private int _currentIndex;

        public ScanStepCollection(IEnumerable<ScanStep> steps)
        {
            _steps = steps.ToList();
        }

        public IEnumerator<ScanStep> GetEnumerator()
        {
            return _steps.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => _steps.Count;

        public bool IsLastStepCompleted => IsLastStep && CurrentStep.State.IsCompleted();

        public ScanStep CurrentStep => _steps[_currentIndex];

        /// <summary>
        /// When the current step is hidden, the next step stands in for it, or the previous one
        /// when it is the last.
        /// </summary>
        public ScanStep CurrentVisibleStep =>
            CurrentStep.IsVisible ? CurrentStep :
            !IsLastStep ? _steps[_currentIndex + 1] :
            _steps[_currentIndex - 1];

        public IEnumerable<ScanStep> VisibleSteps => this.Where(step => step.IsVisible);

        public IEnumerable<IssueType> AllIssueTypes =>
            _steps.SelectMany(step => step.IssueTypes)
                .Distinct();

        public double VisibleProgress
        {
            get
            {
                // Idle steps count as 0 even if progress has been recorded for them. Example:
                // three visible steps, one finished at 100, one scanning at 50 and one idle, give
                // 150 / 3 = 50.
                var progress = VisibleSteps.Sum(step => step.State == ScanStepState.Idle ? 0 : step.Progress);
                return Math.Min(100d, progress / VisibleSteps.Count());
            }
        }

        private bool IsLastStep => _currentIndex >= Count - 1;

        public void Start()
        {
            Reset();
            CurrentStep.State = ScanStepState.Scanning;
            CurrentVisibleStep.State = ScanStepState.Scanning;
        }

        public void FinishCurrentStep(ScanStepState state)
        {
            // Idle and Scanning are not outcomes, so they are recorded as Failed.
            var newState = state.IsCompleted() ? state : ScanStepState.Failed;
            CurrentStep.State = newState;
            CurrentVisibleStep.State = newState;

            if (IsLastStep)
            {
                // On the last step the index stays put, so IsLastStepCompleted turns true.
                return;
            }

            _currentIndex++;
            CurrentStep.State = ScanStepState.Scanning;
            CurrentVisibleStep.State = ScanStepState.Scanning;
        }

        public void AddProgress(IssueType issueType, double value)
        {
            foreach (var scanStep in _steps.Where(s => s.IssueTypes.Contains(issueType)))
            {
                scanStep.AddProgress(issueType, value);
            }
        }

        public void Reset()
        {
            _currentIndex = 0;
            _steps.ForEach(step => step.Reset());
        }
    }
}
