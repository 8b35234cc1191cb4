using System;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Arguments;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIocAttributes;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.SecureBrowser.ViewModels
{
    /// <summary>
    /// The steps of the secure browser page, one screen each.
    /// </summary>
    public enum InstallStep
    {
        Intro,
        Progress,
        Done,
        Error,
        DownloadFailed
    }

    /// <summary>
    /// The secure browser page: the install flow switches its step, and its commands hand the
    /// user's choices back to the flow.
    /// </summary>
    [ExportEx]
    [ExportEx(typeof(IInstallProxyViewModel))]
    public sealed class SecureBrowserProxyViewModel : ViewModel, IInstallProxyViewModel
    {
        private readonly Lazy<IInstallFlow> _installFlow;
        private readonly INavigationService _navigationService;
        private bool _isFollowingProgress;
        private InstallStep _step;
        private bool _setAsDefaultBrowser = true;
        private int _progress;

        /// <summary>
        /// The flow is taken lazily because it needs this page itself.
        /// </summary>
        public SecureBrowserProxyViewModel(ITelemetryServiceClient telemetryService, ITranslator translator,
            Lazy<IInstallFlow> installFlow, INavigationService navigationService)
            : base(telemetryService, translator)
        {
            _installFlow = installFlow;
            _navigationService = navigationService;

            InstallCommand = new DelegateCommand(() => installFlow.Value.Install(new InstallArgs { SetAsDefaultBrowser = SetAsDefaultBrowser }));
            TryAgainCommand = new DelegateCommand(() => installFlow.Value.TryAgain());
            OpenBrowserCommand = new DelegateCommand(() =>
            {
                installFlow.Value.OpenBrowser();
                _navigationService.NavigateToDashboard();
            });
            CloseCommand = new DelegateCommand(_navigationService.NavigateToDashboard);
        }

        public InstallStep Step
        {
            get => _step;
            private set => SetProperty(ref _step, value);
        }

        public bool SetAsDefaultBrowser
        {
            get => _setAsDefaultBrowser;
            set => SetProperty(ref _setAsDefaultBrowser, value);
        }

        /// <summary>
        /// Percent of the running step, as the service reports it.
        /// </summary>
        public int Progress
        {
            get => _progress;
            private set => SetProperty(ref _progress, value);
        }

        public ICommand InstallCommand { get; }

        public ICommand TryAgainCommand { get; }

        public ICommand OpenBrowserCommand { get; }

        public ICommand CloseCommand { get; }

        public void ShowIntroView() => Step = InstallStep.Intro;

        public void ShowProgressView()
        {
            Progress = 0;
            Step = InstallStep.Progress;
        }

        public void ShowDoneView() => Step = InstallStep.Done;

        public void ShowErrorView() => Step = InstallStep.Error;

        public void ShowDownloadFailedView() => Step = InstallStep.DownloadFailed;

        /// <summary>
        /// From the first show on, the page follows the flow's progress; the event comes on the
        /// service's thread and the binding hands the change to the UI thread.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            if (!_isFollowingProgress)
            {
                _isFollowingProgress = true;
                _installFlow.Value.ProgressChanged += (_, progress) => Progress = progress.Value;
            }

            base.OnShowView(previousViewModel);
        }
    }
}
