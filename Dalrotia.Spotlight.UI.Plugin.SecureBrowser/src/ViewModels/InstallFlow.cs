using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Services;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SecureBrowser.ViewModels
{
    /// <summary>
    /// Runs the secure browser installation in the service and moves the install page along with
    /// it: progress while installing, then done, error or download failed as the service reports
    /// the outcome. The welcome page starts the same flow.
    /// </summary>
    [ExportEx(typeof(IInstallFlow))]
    [ExportEx(typeof(ISecureBrowserWelcomePageFlow))]
    internal sealed class InstallFlow : IInstallFlow, ISecureBrowserWelcomePageFlow
    {
        private readonly ISecureBrowserInstallerServiceClient _service;
        private readonly IInstallProxyViewModel _page;
        private readonly INavigationService _navigationService;
        private readonly IUiThreadDispatcher _uiThreadDispatcher;
        private readonly ITaskRunner _taskRunner;
        private readonly IProcessStarter _processStarter;
        private InstallArgs _lastArgs = new InstallArgs();

        public InstallFlow(
            ISecureBrowserInstallerServiceClient service,
            IInstallProxyViewModel page,
            INavigationService navigationService,
            IUiThreadDispatcher uiThreadDispatcher,
            ITaskRunner taskRunner,
            IProcessStarter processStarter)
        {
            _service = service;
            _page = page;
            _navigationService = navigationService;
            _uiThreadDispatcher = uiThreadDispatcher;
            _taskRunner = taskRunner;
            _processStarter = processStarter;

            _service.ProgressChanged += (_, args) =>
            {
                CurrentProgress = args.Progress;
                ProgressChanged?.Invoke(this, args.Progress);
            };
            _service.StatusChanged += (_, args) => ShowStatus(args.Status);
        }

        public event EventHandler<InstallationProgress> ProgressChanged;

        public InstallationProgress? CurrentProgress { get; private set; }

        /// <summary>
        /// Shows the page that fits the installation the service knows of: a running one, a
        /// finished one, or the intro when there is none.
        /// </summary>
        public void Initialize()
        {
            var status = _service.GetStatus();
            CurrentProgress = _service.GetProgress().Data;

            if (status.Response != EResponse.Ok || status.Data == InstallationStatus.NotInstalled)
            {
                _page.ShowIntroView();
                return;
            }

            ShowStatus(status.Data);
        }

        public void Install(InstallArgs args)
        {
            _lastArgs = args;
            _page.ShowProgressView();

            // The service answers only once the installation has ended, so the call is kept off
            // the UI thread; a refused call shows the error page.
            _taskRunner.StartOnThreadPoolThread(() =>
            {
                if (_service.Install(args).Response != EResponse.Ok)
                {
                    ShowStatus(InstallationStatus.Error);
                }
            });
        }

        public void Install(bool setAsDefaultBrowser)
        {
            _navigationService.NavigateTo<SecureBrowserProxyViewModel>();
            Install(new InstallArgs { SetAsDefaultBrowser = setAsDefaultBrowser });
        }

        /// <summary>
        /// Repeats the last installation with the same arguments.
        /// </summary>
        public void TryAgain()
        {
            Install(_lastArgs);
        }

        public void OpenBrowser()
        {
            var path = _service.GetBrowserPath();
            if (path.Response == EResponse.Ok && !string.IsNullOrEmpty(path.Data))
            {
                _processStarter.StartAndForget(path.Data, string.Empty);
            }
        }

        private void ShowStatus(InstallationStatus? status)
        {
            _uiThreadDispatcher.BeginInvoke(() =>
            {
                switch (status)
                {
                    case InstallationStatus.Installing:
                        _page.ShowProgressView();
                        break;
                    case InstallationStatus.AlreadyInstalled:
                    case InstallationStatus.Success:
                    case InstallationStatus.SuccessRestartRequired:
                        _page.ShowDoneView();
                        break;
                    case InstallationStatus.DownloadFailed:
                        _page.ShowDownloadFailedView();
                        break;
                    case InstallationStatus.Error:
                    case InstallationStatus.ErrorRestartRequired:
                        _page.ShowErrorView();
                        break;
                }
            });
        }
    }
}
