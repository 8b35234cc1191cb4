/*
 * Connects the endpoint-protection installer service to the installation UI. It subscribes to the
 * service's progress and status events in the constructor and marshals both onto the UI thread.
 * There it updates the installation tile and, for status changes, tells the proxy view model which
 * page to show. It caches the last status and progress it has seen so that each event can be
 * applied to the tile together with the other value. When a restart or reinstall is required, it
 * registers a RunOnce registry entry that opens the main UI on the security tab.
 */
using System;
using DryIocAttributes;
using Microsoft.Win32;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Networking;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.UI.Common.ViewModels;


namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    [ExportEx(typeof(IInstallWorkflow))]
    internal class InstallWorkflow : IInstallWorkflow
    {
        private readonly IInstallProxyViewModel _proxyViewModel;
        private readonly IEndpointProtectionInstallerServiceClient _installerService;
        private readonly IInstallationTileProgress _tileProgress;
        private readonly IUiThreadDispatcher _dispatcher;
        private readonly IInternetConnectionMonitor _internetConnectionMonitor;
        private readonly IRegistry _registry;
        /// <summary>
        /// Null until ShowView has run, or after a null status was shown. Initialize treats null as
        /// "no status known yet".
        /// </summary>
        private InstallationStatus? _status;
        private InstallationProgress? _progress;

        public InstallWorkflow(
            IInstallProxyViewModel proxyViewModel,
            IEndpointProtectionInstallerServiceClient installerService,
            IInstallationTileProgress tileProgress,
            IUiThreadDispatcher dispatcher,
            IInternetConnectionMonitor internetConnectionMonitor,
            IRegistry registry)
        {
            _proxyViewModel = proxyViewModel;
            _installerService = installerService;
            _tileProgress = tileProgress;
            _dispatcher = dispatcher;
            _internetConnectionMonitor = internetConnectionMonitor;
            _registry = registry;

            // The subscriptions last as long as this object. Every update after this comes through
            // the two handlers below.
            _installerService.ProgressChanged += OnProgressChanged;
            _installerService.StatusChanged += OnStatusChanged;
        }

        public event EventHandler<InstallationProgress> ProgressChanged;

        /// <summary>
        /// Lazily queries the service when no progress has been cached. A null result is not
        /// cached, so the next read queries again.
        /// </summary>
        public InstallationProgress? CurrentProgress => _progress ?? (_progress = _installerService.GetProgress().Progress);

        public void Initialize()
        {
            // Only while no status is known is Cancel sent to the service, before the current
            // status is read and its page is shown. Later calls skip the Cancel and only refresh
            // the page.
            if (_status == null)
            {
                _installerService.Cancel();
            }

            ShowView(_installerService.GetStatus().Status);
        }

        public void Install()
        {
            // A synthetic 0% Downloading progress goes through the normal handler, so the tile and
            // listeners show a starting state before the service reports anything.
            OnProgressChanged(null, new ProgressChangedArgs { Progress = new InstallationProgress(0, InstallationProgressStep.Downloading) });

            // The progress page is shown before the service is asked to install, so the user sees
            // it even before the first status event arrives.
            _proxyViewModel.ShowProgressView();

            _installerService.Install();
        }

        public void Cancel()
        {
            _installerService.Cancel();
        }

        public bool TryBlockInstallation()
        {
            var response = _installerService.BlockInstallation();

            // Returns true only for a non-null response whose value is Success; a null response
            // counts as failure.
            return response?.Response == EResponse.Success;
        }

        public void UnblockInstallation()
        {
            _installerService.UnblockInstallation();
        }

        private void ShowView(InstallationStatus? status)
        {
            _status = status;

            switch (status)
            {
                case InstallationStatus.NotStarted:
                    _proxyViewModel.ShowIntroView();
                    break;

                case InstallationStatus.InProgress:
                    _proxyViewModel.ShowProgressView();
                    break;

                case InstallationStatus.Success:
                case InstallationStatus.SuccessWithUninstallError:
                    _proxyViewModel.ShowDoneView();
                    break;

                case InstallationStatus.RestartRequired:
                case InstallationStatus.ReinstallationRequired:
                    _proxyViewModel.ShowRestartRequiredView();
                    break;

                case InstallationStatus.DownloadFailed:
                    // A failed download shows the no-internet page when the monitor does not
                    // report a connection, and the generic error page otherwise.
                    if (!_internetConnectionMonitor.IsConnectedToInternet.ValueOrDefault())
                    {
                        _proxyViewModel.ShowNoInternetConnectionView();
                    }
                    else
                    {
                        _proxyViewModel.ShowErrorView();
                    }

                    break;

                // Any other status, including null, falls back to the error page.
                default:
                    _proxyViewModel.ShowErrorView();
                    break;
            }
        }
        
        private void OnProgressChanged(object sender, ProgressChangedArgs args)
        {
            // Cached on the calling thread before dispatching, so CurrentProgress and later status
            // events see it without waiting for the UI thread.
            _progress = args.Progress;

            _dispatcher.Invoke(() =>
            {
                // The tile is combined with the last status shown, which may still be null before
                // Initialize.
                _tileProgress.Apply(_status, args.Progress);
                
                ProgressChanged?.Invoke(this, args.Progress);
            });
        }

        private void OnStatusChanged(object sender, InstallationStatusChangedArgs args)
        {
            _dispatcher.Invoke(() =>
            {
                // The new status is paired with the last cached progress, and the tile is updated
                // before ShowView stores the new status.
                _tileProgress.Apply(args.Status, _progress);

                ShowView(args.Status);
            });

            // Only these two statuses write to the registry, and the write is issued after the
            // dispatcher call rather than inside it.
            if (args.Status == InstallationStatus.RestartRequired || 
                args.Status == InstallationStatus.ReinstallationRequired)
            {
                // Builds the main UI path followed by a slash and the ShowSecurityTab action id.
                // Because it is stored under RunOnce, Windows runs it once at the next logon.
                var runOnceCommand = string.Format(
                    "{0} /{1}",
                    ProductDefinitions.MainUiPath,
                    CommandLineActionId.ShowSecurityTab);

                _registry.SetValue(
                    @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\RunOnce",
                    "ShowSpotlightSecurityTab",
                    runOnceCommand,
                    RegistryValueKind.String,
                    false);
            }
        }
    }
}
