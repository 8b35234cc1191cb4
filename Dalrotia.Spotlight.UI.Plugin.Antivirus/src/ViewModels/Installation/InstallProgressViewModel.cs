using System;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    /// <summary>
    /// Shows the progress of the running installation. Cancel holds the installation while the
    /// user is asked, then cancels it or lets it go on.
    /// </summary>
    [ExportEx]
    public class InstallProgressViewModel : InstallViewModelBase
    {
        private readonly ITranslator _translator;
        private readonly IInstallWorkflow _installWorkflow;
        private readonly IMessageBox _messageBox;
        private readonly CancelInstallationConfirmationViewModel _cancelConfirmation;
        private InstallationProgress? _progress;

        public InstallProgressViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IProduct product,
            ISecurityViewModel securityViewModel,
            IInstallWorkflow installWorkflow,
            IMessageBox messageBox,
            CancelInstallationConfirmationViewModel cancelConfirmation)
            : base(telemetryService, translator, product, securityViewModel)
        {
            _translator = translator;
            _installWorkflow = installWorkflow;
            _messageBox = messageBox;
            _cancelConfirmation = cancelConfirmation;

            _installWorkflow.ProgressChanged += (sender, progress) => Progress = progress;
        }

        public InstallationProgress? Progress
        {
            get => _progress;
            private set
            {
                SetProperty(ref _progress, value);
                RaisePropertyChanged(nameof(ProgressValue));
                RaisePropertyChanged(nameof(Step));
            }
        }

        /// <summary>
        /// Percent of the current step; 0 before any progress is known.
        /// </summary>
        public int ProgressValue => _progress?.Value ?? 0;

        public InstallationProgressStep Step => _progress?.Step ?? InstallationProgressStep.Downloading;

        public ICommand CancelCommand => GetCommand(nameof(CancelCommand), Cancel);

        /// <summary>
        /// The page may be shown for an installation already running, so it starts from the
        /// workflow's last known progress.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            Progress = _installWorkflow.CurrentProgress;

            base.OnShowView(previousViewModel);
        }

        /// <summary>
        /// An installation that can no longer be held is not offered for cancelling. A held one is
        /// cancelled on Yes and let go on otherwise.
        /// </summary>
        private void Cancel()
        {
            if (!_installWorkflow.TryBlockInstallation())
            {
                return;
            }

            _messageBox.Show(
                _cancelConfirmation,
                _translator.Translate("InstallAvProgressPageCancelDialogTitle"),
                _translator.Translate("InstallAvProgressPageCancelDialogText"),
                args =>
                {
                    if (args.Result == ModalDialogResult.Yes)
                    {
                        _installWorkflow.Cancel();
                        return;
                    }

                    _installWorkflow.UnblockInstallation();
                });
        }
    }
}
