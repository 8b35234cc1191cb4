/*
 * Backs the scan start page, which offers full scan, quick scan and a link to manage scans. The
 * full and quick entries are the predefined scheduler entries, looked up once at construction and
 * shared by the run and edit commands. Running a profile first looks in the scan queue for a
 * running or queued session with that profile and shows it; only when there is none does it start
 * a new scan and choose between the progress page and the active scans list. Editing checks
 * editability and, when the integrated protection feature is present and the settings are password
 * protected, routes through the password dialog before opening the edit page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.Migration;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.Shared;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;
using System.ComponentModel.Composition;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner
{
    [Export]
    public sealed class ScanOptionsViewModel : ViewModel
    {
        private readonly IImagePathProvider _imagePathProvider;

        private readonly IScannerProxyViewModel _scannerProxyViewModel;

        private readonly ISchedulerStore _schedulerStore;

        private readonly IReadOnlyProductFeatureSet _featureSet;

        private readonly IAntivirusSchedulerServiceClient _antivirusScheduler;

        private readonly IAntivirusModuleServiceClient _antivirusModuleService;

        private readonly IMessageBox _messageBox;

        private readonly IScanQueue _scanQueue;

        private readonly IScanInformation _info;

        private readonly ITranslationManager _translation;

        private readonly IEndpointProtectionInfo _endpointProtectionInfo;

        private readonly IAntivirusScannerServiceClient _antivirusScannerService;

        private readonly IAntivirusUpdaterServiceClient _updaterClient;

        /// <summary>
        /// Computed once from the migration info; every option built later uses this same value.
        /// </summary>
        private readonly bool _isBadgeVisible;

        private readonly SchedulerEntryViewModel _fullScanSchedulerEntry;

        private readonly SchedulerEntryViewModel _quickScanSchedulerEntry;

        #region Commands

        private readonly DelegateCommand _editFullScanCommand;

        private readonly DelegateCommand _editQuickScanCommand;
        
        private readonly DelegateCommand _openManageScansCommand;
        
        private readonly DelegateCommand _fullScanCommand;

        private readonly DelegateCommand _quickScanCommand;
        #endregion

        public ScanOptionsViewModel(ISchedulerStore schedulerStore,
            IImagePathProvider imagePathProvider,
            IAvMigrationInfo avMigrationInfo,
            IScannerProxyViewModel scannerProxyViewModel,
            IReadOnlyProductFeatureSet featureSet,
            IAntivirusSchedulerServiceClient antivirusScheduler,
            IAntivirusModuleServiceClient antivirusModuleService,
            IMessageBox messageBox,
            IScanQueue scanQueue,
            IScanInformation info,
            ITranslationManager translation,
            IEndpointProtectionInfo endpointProtectionInfo,
            IAntivirusScannerServiceClient antivirusScannerService,
            IAntivirusUpdaterServiceClient updaterClient)
        {
            _schedulerStore = schedulerStore;
            _imagePathProvider = imagePathProvider;
            _scannerProxyViewModel = scannerProxyViewModel;
            _featureSet = featureSet;
            _antivirusScheduler = antivirusScheduler;
            _antivirusModuleService = antivirusModuleService;
            _messageBox = messageBox;
            _scanQueue = scanQueue;
            _info = info;
            _translation = translation;
            _endpointProtectionInfo = endpointProtectionInfo;
            _antivirusScannerService = antivirusScannerService;
            _updaterClient = updaterClient;
            _isBadgeVisible = avMigrationInfo.WasMigratedRecently();

            // First throws if the store has no predefined entry for either profile, so
            // construction fails without both.
            _fullScanSchedulerEntry = _schedulerStore.Predefined.First(p => p.GetProfile() == AvScanProfile.Full);
            _quickScanSchedulerEntry = _schedulerStore.Predefined.First(p => p.GetProfile() == AvScanProfile.Quick);
            
            #region Init commands
           _fullScanCommand = new DelegateCommand(() =>
            {
                RunPredefinedScan(AvScanProfile.Full);
            });

            _quickScanCommand = new DelegateCommand(() =>
            {
                RunPredefinedScan(AvScanProfile.Quick);
            });

            _editFullScanCommand = new DelegateCommand(
                () => EditScan(_fullScanSchedulerEntry));
            
            _editQuickScanCommand = new DelegateCommand(
                () => EditScan(_quickScanSchedulerEntry));
            
            _openManageScansCommand = new DelegateCommand(
                () => _scannerProxyViewModel.ShowManageScans());
            #endregion

            // Asks the store to refresh its jobs once the two entries have been resolved.
            _schedulerStore.UpdateJobs();
        }
        
        /// <summary>
        /// Builds a new list on each read, so IsScheduled is taken at the time the property is
        /// read.
        /// </summary>
        public IEnumerable<IViewModel> ScanOptions => SetScanIntroOptions();

        private IEnumerable<IViewModel> SetScanIntroOptions()
        {
            var items = new List<IViewModel>
            {
                new ScanOption(AvScanProfile.Full, _info, _scanQueue, _translation, _imagePathProvider, _fullScanCommand,
                    _editFullScanCommand, _fullScanSchedulerEntry, _fullScanSchedulerEntry.IsScheduled)
                {
                    IsBadgeVisible = _isBadgeVisible
                },
                
                new ScanOption(
                    AvScanProfile.Quick, _info, _scanQueue, _translation, _imagePathProvider, _quickScanCommand,
                    _editQuickScanCommand, _quickScanSchedulerEntry, _quickScanSchedulerEntry.IsScheduled)
                {IsBadgeVisible = _isBadgeVisible},
                
                new ManageScans(_openManageScansCommand)
            };

            return items;
        }

        private void RunPredefinedScan(AvScanProfile scanProfile)
        {
            // Looks for any session whose profiles include this profile and which is running or
            // queued; a match is shown instead of starting a duplicate scan, and no match starts a
            // new one.
            _scanQueue.ScanSessionsSnapshot
                .FirstOrNone(x =>
                    x.Args.Profiles != null && x.Args.Profiles.Contains(scanProfile) &&
                    (x is IRunningScan || x is IQueuedScan))
                .Match(
                    ShowActiveScan,
                    () => StartScan(scanProfile)
                );
        }

        private void ShowActiveScan(IScanSessionState activeScan)
        {
            // A running match opens its progress page; a queued match opens the active scans list.
            if (activeScan is IRunningScan)
                _scannerProxyViewModel.ShowScanProgress(activeScan.Id);

            else if (activeScan is IQueuedScan)
                _scannerProxyViewModel.ShowActiveScans();
        }

        private void StartScan(AvScanProfile scanProfile)
        {
            var scan = scanProfile == AvScanProfile.Full ? _fullScanSchedulerEntry : _quickScanSchedulerEntry;
            // An entry without a task id is first added to the scheduler store, and the returned
            // id is saved on the entry so later starts reuse it.
            if (scan.TaskId == Guid.Empty)
            {
                scan.TaskId = _schedulerStore.CommitAdd(scan);
            }

            var result = _antivirusScannerService.StartScan(scan.GetScanExecutorArguments().ToAntivirusScanArgs(scan.TaskId));
            // When the protection SDK is not installed or the start failed, no page is opened.
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled || !result.IsSuccess())
            {
                return;
            }

            // Example: if the snapshot already holds another session besides the new one, or an
            // antivirus update is in progress, the active scans list is shown; only a lone new
            // scan goes straight to its progress page.
            if (_scanQueue.ScanSessionsSnapshot.Any(x => x.Id != result.ScanSessionId) || IsAvUpdateRunning())
            {
                _scannerProxyViewModel.ShowActiveScans();
                return;
            }

            _scannerProxyViewModel.ShowScanProgress(result.ScanSessionId);
        }

        private void EditScan(SchedulerEntryViewModel scan)
        {
            // Predefined entries marked not editable are ignored silently.
            if (scan.IsPredefined && !scan.IsEditable)
                return;

            // With the integrated protection feature present and password protection on, the
            // settings page opens only through the password dialog's callback; otherwise it opens
            // directly.
            if (_featureSet.Contains("IntegratedAntivirusProtection").GetValueOrDefault() && _antivirusScheduler.IsPasswordProtected().IsPasswordProtected)
            {
                AvPasswordHelper.ShowPasswordDialog(_antivirusModuleService, _messageBox,
                    ShowScanSettings, null, "");
                return;
            }

            ShowScanSettings();

            void ShowScanSettings()
            {
                // The edit page returns to the scanner intro page and edits the entry returned by
                // InitEdit rather than the stored one.
                var viewModel = GetViewModel<SchedulerAddEditViewModel>();
                viewModel.PreviousView = GetViewModel<ScannerIntroViewModel>();
                var clone = _schedulerStore.InitEdit(scan);
                viewModel.InitEditJob(clone);
                _scannerProxyViewModel.ShowEditScan();
            }
        }

        private bool IsAvUpdateRunning()
        {
            // Counts as running only when the status call succeeds and reports updating; a failed
            // call is treated as no update.
            var result = _updaterClient.GetUpdateStatus();
            return
                result.Response == EResponse.Success &&
                result.UpdateStatus.IsUpdating;
        }
    }
}
