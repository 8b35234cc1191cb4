using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Steps;
using Xunit;

namespace Spotlight.Tests.UiViewModels
{
    /// <summary>
    /// The smart scan progress page walks its steps through the step collection.
    /// </summary>
    public class ScanStepTests
    {
        [Fact]
        public void Steps_RunInOrder_AnUnfinishedStateEndsAsFailed_TheLastStaysCurrent()
        {
            var malware = new ScanStep(new[] { IssueType.Malware }, true);
            var junk = new ScanStep(new[] { IssueType.JunkFiles, IssueType.RegistryIssues }, true);
            var steps = new ScanStepCollection(new[] { malware, junk });

            steps.Start();
            Assert.Equal(ScanStepState.Scanning, malware.State);

            steps.FinishCurrentStep(ScanStepState.Scanning);
            Assert.Equal(ScanStepState.Failed, malware.State);
            Assert.Same(junk, steps.CurrentStep);
            Assert.False(steps.IsLastStepCompleted);

            steps.FinishCurrentStep(ScanStepState.MajorIssue);
            Assert.Same(junk, steps.CurrentStep);
            Assert.True(steps.IsLastStepCompleted);
        }

        [Fact]
        public void Progress_IsTheMeanOfTheVisibleSteps_EachTheMeanOfItsTypesBestReports()
        {
            var malware = new ScanStep(new[] { IssueType.Malware }, true);
            var junk = new ScanStep(new[] { IssueType.JunkFiles, IssueType.RegistryIssues }, true);
            var hidden = new ScanStep(new[] { IssueType.Dummy }, false);
            var steps = new ScanStepCollection(new[] { malware, junk, hidden });
            steps.Start();

            steps.AddProgress(IssueType.Malware, 100);
            steps.AddProgress(IssueType.JunkFiles, 60);
            steps.AddProgress(IssueType.JunkFiles, 40);
            Assert.Equal(30d, junk.Progress);
            Assert.Equal(50d, steps.VisibleProgress);

            steps.FinishCurrentStep(ScanStepState.Good);
            steps.AddProgress(IssueType.RegistryIssues, 100);
            Assert.Equal(80d, junk.Progress);
            Assert.Equal(90d, steps.VisibleProgress);
        }
    }
}
