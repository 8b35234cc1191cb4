/*
 * Backs the antivirus scheduled-scan list, showing predefined and custom jobs held by a shared
 * scheduler store, with commands to add, run, show, edit and delete them. Add, edit and delete
 * first open a password dialog when the integrated protection feature is on and the scheduler
 * reports password protection. Otherwise they go ahead directly. Add and edit prepare the add/edit
 * view model and switch the scanner proxy to the edit page. The job created by add is kept in
 * _newJob, so the next time this view is shown the store is refreshed and that job gets a "just
 * created" badge.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler
{
  [ExportEx(null, null, IfAlreadyExported.AppendNotKeyed)]
  public class SchedulerListViewModel : SecurityViewModelBase, ISchedulerListViewModel
  {
    private readonly IMessageBox _messageBox;
    private readonly IAntivirusScannerServiceClient _avScannerService;
    private readonly IAntivirusModuleServiceClient _antivirusModuleService;
    private readonly IAntivirusSchedulerServiceClient _antivirusScheduler;
    private readonly IScanQueue _scanQueue;
    private readonly ISchedulerStore _schedulerStore;
    private readonly IScannerProxyViewModel _scannerProxyViewModel;
    private readonly INavigationService _navigationService;
    private readonly IEndpointProtectionInfo _endpointProtectionInfo;
    private readonly IAntivirusUpdaterServiceClient _updaterClient;
    /// <summary>
    /// Read once at construction; a feature set that gives no answer counts as false, so password
    /// checks are then skipped everywhere.
    /// </summary>
    private readonly bool _integratedPwdProtection;
    public ICommand AddScanCommand { get; }
    public ICommand BackCommand { get; }
    public ICommand RunScanCommand { get; }
    public ICommand ShowScanCommand { get; }
    public ICommand EditScanCommand { get; }
    public ICommand DeleteScanCommand { get; }
    public List<BreadCrumbItem> BreadCrumbItems { get; private set; }
    public object BreadCrumbProxyViewModel { get; private set; }
    /// <summary>
    /// Set by AddScan and read and cleared by the background task in OnShowView, so the badge is
    /// applied at most once per add.
    /// </summary>
    private SchedulerEntryViewModel _newJob;
    /// <summary>
    /// Both job properties read straight from the store, so views see the store's current arrays
    /// and collection.
    /// </summary>
    public SchedulerEntryViewModel[] ScheduledPredefinedJobs => _schedulerStore.Predefined;
    public ObservableCollection<SchedulerEntryViewModel> ScheduledCustomJobs => _schedulerStore.Custom;

    public SchedulerListViewModel(
      ITelemetryServiceClient telemetryService,
      ITranslationManager translationManager,
      ISchedulerStore schedulerStore,
      IAntivirusScannerServiceClient avScannerService,
      IAntivirusModuleServiceClient antivirusModuleService,
      IAntivirusSchedulerServiceClient antivirusScheduler,
      IMessageBox messageBox,
      IReadOnlyProductFeatureSet featureSet,
      IScannerProxyViewModel scannerProxyViewModel,
      IProduct product,
      INavigationService navigationService,
      IScanQueue scanQueue,
      IEndpointProtectionInfo endpointProtectionInfo,
      IAntivirusUpdaterServiceClient updaterClient)
      : base(telemetryService, translationManager, product)
    {
      LanguageDependentProperties.Add("ScheduledCustomJobs");
      LanguageDependentProperties.Add("ScheduledPredefinedJobs");
      _schedulerStore = schedulerStore;
      _scannerProxyViewModel = scannerProxyViewModel;
      _integratedPwdProtection = featureSet.Contains("IntegratedAntivirusProtection").GetValueOrDefault();
      // Custom jobs can change without this property being reassigned, so collection changes are
      // raised as a change of ScheduledCustomJobs to keep bindings refreshed.
      _schedulerStore.Custom.CollectionChanged += (sender, args) => { RaisePropertyChanged("ScheduledCustomJobs"); };
      _messageBox = messageBox;
      _avScannerService = avScannerService;
      _antivirusScheduler = antivirusScheduler;
      _antivirusModuleService = antivirusModuleService;
      _navigationService = navigationService;
      _scanQueue = scanQueue;
      _endpointProtectionInfo = endpointProtectionInfo;
      _updaterClient = updaterClient;

      InitBreadCrumbNavigation();
      AddScanCommand = new DelegateCommand(AddScan);

      BackCommand = new DelegateCommand(() =>
      {
        _scannerProxyViewModel.ShowIntro();
      });

      // These four commands receive the clicked entry as their parameter.
      RunScanCommand = new DelegateCommand<SchedulerEntryViewModel>(entry => { RunScan(entry); });
      ShowScanCommand = new DelegateCommand<SchedulerEntryViewModel>(entry => { ShowScan(entry); });
      EditScanCommand = new DelegateCommand<SchedulerEntryViewModel>(entry => { EditScan(entry); });
      DeleteScanCommand = new DelegateCommand<SchedulerEntryViewModel>(entry => { DeleteScan(entry); });
    }

    public override void OnShowView(object previousViewModel)
    {
      base.OnShowView(previousViewModel);

      // The store refresh runs on the thread pool so showing the view does not wait for it.
      Task.Run(() =>
      {
        _schedulerStore.UpdateJobs();
        if (_newJob == null) return;
        // The new job is found again by TaskId among the refreshed custom jobs; if none matches,
        // no badge is set but _newJob is still cleared.
        var newJobViewModel = ScheduledCustomJobs.FirstOrDefault(item => item.TaskId == _newJob.TaskId);
        if (newJobViewModel != null)
        {
          newJobViewModel.InfoBadgeLocId = "SchedulerJustCreatedBadge";
          newJobViewModel.ShowInfoBadge = true;
        }
        _newJob = null;
      });
    }

    public override void OnStartHidingView(object newViewModel)
    {
      // Badges are reset when the view starts hiding, so a "just created" badge does not show
      // again on a later visit.
      foreach (SchedulerEntryViewModel scheduledCustomJob in ScheduledCustomJobs)
      {
        scheduledCustomJob.ShowInfoBadge = false;
      }

      foreach (SchedulerEntryViewModel scheduledPredefinedJob in ScheduledPredefinedJobs)
      {
        scheduledPredefinedJob.ShowInfoBadge = false;
      }
      base.OnStartHidingView(newViewModel);
    }

    /// <summary>
    /// Switches to the manage-scans page first; a null entry stops there, with no edit page opened.
    /// </summary>
    public void OpenPredefinedScheduling(SchedulerEntryViewModel entry)
    {
      _scannerProxyViewModel.ShowManageScans();
      if (entry == null) return;
      EditScanCommand.Execute(entry);
      // On the direct edit path, this replaces the list that EditScan set as the previous view, so
      // going back from the edit page leads to the scanner intro.
      var schedulerAddEditViewModel = ViewModel.GetViewModel<SchedulerAddEditViewModel>();
      schedulerAddEditViewModel.PreviousView = ViewModel.GetViewModel<ScannerIntroViewModel>();
    }

    private void InitBreadCrumbNavigation()
    {
      // Three crumbs: security tiles and scanner intro are navigable, and the last one, for this
      // page, is not.
      BreadCrumbItems = new List<BreadCrumbItem>()
      {
        new BreadCrumbItem(null)
          {CanNavigateTo = true, LocId = "MainMenuSecurity", NavigationCommand = new DelegateCommand(() => { _navigationService.NavigateTo<SecurityTilesViewModel>(); })},
        new BreadCrumbItem(null)
          {CanNavigateTo = true, LocId = "SecurityAntivirusScanTileTitle", NavigationCommand = new DelegateCommand(_scannerProxyViewModel.ShowIntro)},
        new BreadCrumbItem(null) {LocId = "AvSchedulerManageScansBreadCrumb"}
      };
    }

    private void AddScan()
    {
      void ShowNewTaskDialog()
      {
        var schedulerAddEditViewModel = ViewModel.GetViewModel<SchedulerAddEditViewModel>();
        schedulerAddEditViewModel.PreviousView = ViewModel.GetViewModel<SchedulerListViewModel>();
        // A new job starts from the full scan profile and is kept for the badge shown on return.
        _newJob = _schedulerStore.InitAdd(AvScanProfile.Full);

        schedulerAddEditViewModel.InitAddScan(_newJob);
        _scannerProxyViewModel.ShowEditScan();
      }

      // The feature flag is tested first, so the scheduler is only asked about password protection
      // when the feature is on.
      if (_integratedPwdProtection && _antivirusScheduler.IsPasswordProtected().IsPasswordProtected)
      {
        AvPasswordHelper.ShowPasswordDialog(_antivirusModuleService, _messageBox, ShowNewTaskDialog);
        return;
      }

      ShowNewTaskDialog();
    }

    private void RunScan(SchedulerEntryViewModel entry)
    {
      // Entries that are not accessible are ignored without feedback.
      if (!entry.IsAccessible) return;

      // A default TaskId marks an entry not yet saved; it is committed first so the scan arguments
      // carry a real task id.
      if (entry.TaskId == default)
      {
        entry.TaskId = _schedulerStore.CommitAdd(entry);
      }

      var result = _avScannerService.StartScan(entry.GetScanExecutorArguments().ToAntivirusScanArgs(entry.TaskId));
      // Without the protection SDK the scan result is not inspected; the job list is refreshed and
      // the page stays as it is.
      if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
      {
        _schedulerStore.UpdateJobs();
        return;  
      }

      if (!result.IsSuccess()) return;
      // If another scan is running, the manage-scans page is shown. For example, starting session
      // 7 while session 3 runs leads there; if only session 7 runs, the progress page for it is
      // shown instead.
      if (_scanQueue.ScanSessionsSnapshot.OfType<IRunningScan>().Any(x => x.Id != result.ScanSessionId))
      {
        _scannerProxyViewModel.ShowManageScans();
      }
      else
      {
        // While an antivirus update is running, the active-scans page is shown instead of the new
        // session's progress.
        if (IsAvUpdateRunning())
        {
          _scannerProxyViewModel.ShowActiveScans();
          return;
        }
        _scannerProxyViewModel.ShowScanProgress(result.ScanSessionId);
      }
    }

    private void ShowScan(SchedulerEntryViewModel entry)
    {
      // Opens the progress of the first running scan started from this scheduler task, or the
      // active-scans list when none matches.
      _scanQueue.ScanSessionsSnapshot
        .OfType<IRunningScan>()
        .FirstOrNone(x => x.Args.SchedulerTaskId == entry.TaskId)
        .Match(
          some: scan => _scannerProxyViewModel.ShowScanProgress(scan.Id),
          none: () => _scannerProxyViewModel.ShowActiveScans());
    }
    private void EditScan(SchedulerEntryViewModel entry)
    {
      // Null entries and predefined entries that are not editable are ignored; custom entries are
      // edited whatever their IsEditable value.
      if (entry == null || (entry.IsPredefined && !entry.IsEditable)) return;

      if (_integratedPwdProtection && _antivirusScheduler.IsPasswordProtected().IsPasswordProtected)
      {
        // Same steps as the direct path below, deferred until the password dialog calls back.
        AvPasswordHelper.ShowPasswordDialog(_antivirusModuleService, _messageBox, () =>
        {
          var schedulerAddEditViewModel = ViewModel.GetViewModel<SchedulerAddEditViewModel>();
          schedulerAddEditViewModel.PreviousView = ViewModel.GetViewModel<SchedulerListViewModel>();
          var scheduledTest = _schedulerStore.InitEdit(entry);
          schedulerAddEditViewModel.InitEditJob(scheduledTest);
          _scannerProxyViewModel.ShowEditScan();
        });
        return;
      }

      var addEditViewModel = ViewModel.GetViewModel<SchedulerAddEditViewModel>();
      addEditViewModel.PreviousView = ViewModel.GetViewModel<SchedulerListViewModel>();
      var task = _schedulerStore.InitEdit(entry);
      addEditViewModel.InitEditJob(task);
      _scannerProxyViewModel.ShowEditScan();
    }

    private void DeleteScan(SchedulerEntryViewModel entry)
    {
      var dialogMessage = Translation.Translate("AvSchedulerDeleteConfirmation");
      // Confirmation comes first, so the password is only requested after the user agrees to
      // delete.
      _messageBox.Show(MessageBoxDialog.ConfirmationCancel, dialogMessage, null, e =>
        {
          // Any result other than Ok, including cancel, leaves the job in place.
          if (e.Result != ModalDialogResult.Ok) return;

          if (_integratedPwdProtection && _antivirusScheduler.IsPasswordProtected().IsPasswordProtected)
          {
            AvPasswordHelper.ShowPasswordDialog(_antivirusModuleService, _messageBox, () =>
            {
              _schedulerStore.Delete(entry);
            });
            return;
          }
          _schedulerStore.Delete(entry);
        });
    }

    private bool IsAvUpdateRunning()
    {
      var response = _updaterClient.GetUpdateStatus();
      return response.Response == EResponse.Success && response.UpdateStatus.IsUpdating;

    }
  }
}
