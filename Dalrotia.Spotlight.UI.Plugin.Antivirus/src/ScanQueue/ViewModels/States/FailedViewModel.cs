/*
 * Item for a failed scan whose only action is a Retry command that calls the session's Retry.
 * Unlike the finished and canceled items, it takes no scanner proxy.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Prism.Commands;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States
{
    internal sealed class FailedViewModel : ScanStateViewModelBase
    {
        private readonly IFailedScan _failedScan;

        public FailedViewModel(IFailedScan failedScan, ITranslator translator) : base(failedScan, translator)
        {
            _failedScan = failedScan;
            RetryCommand = new DelegateCommand(RetryScan);
        }

        public ICommand RetryCommand { get; }

        private void RetryScan()
        {
            _failedScan.Retry();
        }
    }
}
