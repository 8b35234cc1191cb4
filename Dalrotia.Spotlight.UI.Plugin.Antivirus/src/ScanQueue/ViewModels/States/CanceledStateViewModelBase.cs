/*
 * Adds a Retry command for canceled scans on top of the finished-state base, and that command
 * calls the session's own Retry.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;
using Prism.Commands;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States
{
    internal abstract class CanceledStateViewModelBase : FinishedStateViewModelBase
    {
        private readonly ICanceledScan _canceledScan;

        protected CanceledStateViewModelBase(ICanceledScan canceledScan, ITranslator translator, IScannerProxyViewModel scannerProxyViewModel) : base(canceledScan, translator, scannerProxyViewModel)
        {
            _canceledScan = canceledScan;

            // Created once in the constructor, so bindings see one command instance for the whole
            // life of the item.
            RetryCommand = new DelegateCommand(Retry);
        }

        public ICommand RetryCommand { get; }

        private void Retry()
        {
            _canceledScan.Retry();
        }
    }
}
