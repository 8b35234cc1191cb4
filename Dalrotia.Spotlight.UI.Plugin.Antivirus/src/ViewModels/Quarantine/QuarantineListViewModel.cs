/*
 * Runs the quarantine list page, which loads quarantined items from the antivirus quarantine
 * service, shows them in a grid with checkboxes, and restores or deletes the checked ones.
 * OnShowView reads the remediation status, subscribes to the service events and requests the items
 * on a background task. OnItemsReady then rebuilds _items and keeps each item's checked state by
 * Id. A restore or delete goes through an optional password dialog, a confirmation dialog and a
 * progress dialog. It then subscribes a one-shot service handler that holds the progress dialog
 * for a minimum time, sends telemetry and hides the progress. While IsProgressShown is set, hiding
 * the view keeps the list and its subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shell;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Experiments;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Messaging;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.ModalDialogs;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Styles.Buttons;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using Serilog;
using AV = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using QuarantineDoneViewModel = Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine.QuarantineDoneViewModel;
using Progress = Dalrotia.Spotlight.Core.Ui.MainMenu.Categories.Progress;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine
{
  /// <summary>
  /// Adds the Restore and Delete flows, the status banner and the upsell banner on top of the base
  /// quarantine list, which supplies the column set, the translation and the proxy view model.
  /// </summary>
  [ExportEx]
  public class QuarantineListViewModel : QuarantineListViewModelBase
  {
    private readonly ITelemetryServiceClient _telemetryService;
    private readonly IAntivirusQuarantineServiceClient _antivirusQuarantine;
    private readonly IMessageBox _messageBox;
    private readonly IAntivirusModuleServiceClient _antivirusModuleService;
    private readonly IDefaultBrowserLauncher _defaultBrowserLauncher;
    private readonly IViewResolver _viewResolver;
    private readonly INavigationService _navigationService;
    private readonly IRemediationServiceClient _remediationServiceClient;
    private readonly IUpsellFlow _upsellFlow;
    private readonly IRtpBannerContext _rtpBannerContext;
    /// <summary>
    /// Read once in the constructor; when false, restore and delete never ask the service about
    /// password protection.
    /// </summary>
    private readonly bool _integratedPwdProtection;

    /// <summary>
    /// True from OnShowView until OnStartHidingView; language changes rebuild the columns only
    /// while this is true.
    /// </summary>
    private bool _isShown;
    /// <summary>
    /// Null until the first ItemsReady and again after CleanUpView; each ItemsReady replaces the
    /// whole list, never edits it in place.
    /// </summary>
    private List<QuarantineItem> _items;
    /// <summary>
    /// Snapshot of the service items sent to RestoreItems, kept so the restore result handler can
    /// build the done-page list from them.
    /// </summary>
    private List<AV.QuarantineItem> _restoreItems;
    /// <summary>
    /// Scan status that takes priority in UpdateStatusBar; it is set from GetStatus when the view
    /// is shown and from StatusChanged events after that.
    /// </summary>
    private AV.RemediationStatus _lastRemediationStatus;
    private string _infoBannerMessage;

    private StatusBarStyle _statusBarStyle;
    private string _infoBannerSubMessage;

    public ICommand BackCommand => GetCommand("BackCommand", () =>
    {
      _navigationService.NavigateTo<SecurityTilesViewModel>();
    });

    public ICommand UpsellCommand => GetCommand("UpsellCommand", () =>
    {
      // RunAsync is not awaited, so the button-click telemetry below is sent right away, whatever
      // the upsell flow does.
      _upsellFlow.RunAsync(UrlSource.Quarantine, null, _rtpBannerContext.GetQueryParams(RtpBannerSource.Quarantine));
      _telemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "QuarantineBannerSubscribe" });
    });

    public ICommand RestoreCommand => GetCommand("RestoreCommand", () =>
    {
      // Checked again here because Execute can run when the can-execute state is stale.
      if (_items == null || !_items.Any(i => i.IsChecked))
      {
        return;
      }

      // The feature flag is tested first, so the service is asked about password protection only
      // when the integrated protection is on.
      if (_integratedPwdProtection
          && _antivirusQuarantine.IsPasswordProtected(new AV.PasswordProtectionAreaArgs { Area = AV.ProtectionArea.QuarantineRestore })
            .IsPasswordProtected)
      {
        // RestoreConfirm is passed to the password dialog as its continuation instead of being
        // called here, so the confirmation step follows the dialog.
        AvPasswordHelper.ShowPasswordDialog(_antivirusModuleService, _messageBox, RestoreConfirm, null, "");
        return;
      }

      RestoreConfirm();

    }, () => _items != null && _items.Any(i => i.IsChecked));

    public ICommand DeleteCommand => GetCommand("DeleteCommand", () =>
    {
      if (_items == null || !_items.Any(i => i.IsChecked))
      {
        return;
      }

      // Same gate as restore, but for the QuarantineDelete protection area.
      if (_integratedPwdProtection
          && _antivirusQuarantine.IsPasswordProtected(new AV.PasswordProtectionAreaArgs { Area = AV.ProtectionArea.QuarantineDelete })
            .IsPasswordProtected)
      {
        AvPasswordHelper.ShowPasswordDialog(_antivirusModuleService, _messageBox, DeleteConfirm, null, "");
        return;
      }

      DeleteConfirm();

    }, () => _items != null && _items.Any(i => i.IsChecked));


    public QuarantineListViewModel(ITelemetryServiceClient telemetryService, ITranslationManager translationManager,
      IAntivirusQuarantineServiceClient antivirusQuarantine, IMessageBox messageBox,
      IAntivirusModuleServiceClient antivirusModuleService,
      IDefaultBrowserLauncher defaultBrowserLauncher,
      IViewResolver viewResolver,
      INavigationService navigationService,
      IReadOnlyProductFeatureSet featureSet,
      QuarantineProxyViewModel quarantineProxyViewModel,
      IProduct product,
      IRemediationServiceClient remediationServiceClient,
      IUpsellFlow upsellFlow,
      IRtpBannerContext rtpBannerContext)
      : base(telemetryService, translationManager, quarantineProxyViewModel, product)
    {
      _telemetryService = telemetryService;
      _antivirusQuarantine = antivirusQuarantine;
      _messageBox = messageBox;
      _antivirusModuleService = antivirusModuleService;
      _defaultBrowserLauncher = defaultBrowserLauncher;
      _viewResolver = viewResolver;
      _navigationService = navigationService;
      _remediationServiceClient = remediationServiceClient;
      _upsellFlow = upsellFlow;
      _rtpBannerContext = rtpBannerContext;

      // Contains returns a nullable result, and a null is treated as the feature being off.
      _integratedPwdProtection = featureSet.Contains("IntegratedAntivirusProtection") ?? false;

      // Whether the upsell banner shows depends on the banner context, so any change to that
      // context re-raises IsUpsellBannerShown.
      _rtpBannerContext.Changed += (sender, args) =>
      {
        RaisePropertyChanged(nameof(IsUpsellBannerShown));
      };

      InitBreadCrumbNavigation();

      // These properties are added to the base class's language-dependent list so their translated
      // text is raised again when the language changes.
      LanguageDependentProperties.Add(nameof(InfoBannerMessage));
      LanguageDependentProperties.Add(nameof(InfoBannerSubMessage));
      LanguageDependentProperties.Add(nameof(ButtonItems));
    }

    protected override void InitializeColumns()
    {
      // The Name column (with the select-all header) is added before the base columns and the Date
      // column after them, and this order is the order the grid shows. If no Application exists,
      // FindResource is skipped and the templates are null.
      ColumnCollection.Add(new GridViewColumn
      {
        Width = 36,
        CellTemplate = Application.Current?.FindResource("NameWithInfoTemplate") as DataTemplate,
        HeaderTemplate = Application.Current?.FindResource("TextHeader") as DataTemplate,
        Header = new SortableHeader
        {
          Text = Translation.Translate("AvQuarantineThreatName"),
          PropertyName = nameof(QuarantineItem.Name),
          TextMargin = new Thickness(49, 0, 0, 0),
          ShowSelectAll = true
        }
      });
      base.InitializeColumns();

      ColumnCollection.Add(new GridViewColumn
      {
        Width = 16,
        CellTemplate = Application.Current?.FindResource("SpecialDateTimeTemplate") as DataTemplate,
        HeaderTemplate = Application.Current?.FindResource("TextHeader") as DataTemplate,
        Header = new SortableHeader
        {
          Text = Translation.Translate("AvQuarantineDate"),
          PropertyName = nameof(QuarantineItem.Date),
          TextMargin = new Thickness(18, 0, 0, 0)
        }
      });
    }

    private void InitBreadCrumbNavigation()
    {
      BreadCrumbItems = new List<BreadCrumbItem>
      {
        new BreadCrumbItem
        {
          // The Security crumb can be clicked unless the main menu already uses the list layout
          // with breadcrumbs. The page's own crumb is never clickable.
          CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.ListLayoutWithBreadCrumbNavigation,
          LocId = "MainMenuSecurity",
          ViewKey = QuarantineViewModel?.ParentDefaultViewKey
        },
        new BreadCrumbItem
        {
          CanNavigateTo = false,
          LocId = "AvQuarantineListTitle"
        }
      };
    }

    private List<RestoredQuarantineItem> GetRestoredItems(List<AV.QuarantineItem> items, AV.RestoreResultArgs args)
    {
      // An empty list is returned when nothing was restored, when any single item failed, or when
      // no snapshot exists. The done page then lists no paths.
      if (args.RestoredToDefault + args.RestoredToSource == 0 || args.RestoreFailed > 0 || items == null)
      {
        return new List<RestoredQuarantineItem>();
      }

      var restoredItems = new List<RestoredQuarantineItem>();

      foreach (var item in items)
      {
        try
        {
          // An item counts as restored to its source when some items went to source and the file
          // now exists at its DOS path. Otherwise it is placed in the default location.
          var winPath = PathUtils.DevicePathToDosPath(item.SourceFilePath);
          if (args.RestoredToSource > 0 && System.IO.File.Exists(winPath))
          {
            restoredItems.Add(new RestoredQuarantineItem(item, _defaultBrowserLauncher, Logger)
            {
              RestoredPath = winPath
            });
            continue;
          }

          if (args.RestoredToDefault <= 0)
          {
            continue;
          }

          // For example, a source path ending in report.doc with DefaultLocation X gives
          // RestoredPath X\report.doc.
          var fileName = System.IO.Path.GetFileName(item.SourceFilePath);

          // Exclude base source directories (like 'C:' or '\\network')
          if (string.IsNullOrWhiteSpace(fileName))
          {
            continue;
          }

          restoredItems.Add(new RestoredQuarantineItem(item, _defaultBrowserLauncher, Logger)
          {
            RestoredPath = System.IO.Path.Combine(args.DefaultLocation, fileName)
          });
        }
        catch(Exception ex)
        {
          // A failure converting one item drops only that item, and the loop goes on with the
          // rest.
          Logger.Warning(ex, "Cannot convert QuarantineItem to RestoredQuarantineItem");
        }
      }

      return restoredItems;
    }

    private void CleanUpView()
    {
      // The list and the columns are cleared as well, so the next OnShowView and OnViewIsShown
      // start from an empty grid.
      _antivirusQuarantine.ItemsChanged -= OnItemsChanged;
      ItemsView = null;
      _items = null;
      ColumnCollection.Clear();
    }

    private void UpdateStatusBar()
    {
      // A running scan overrides the item-count banner. When the scan ends, StatusChanged calls
      // this method again and the count banner returns.
      if (_lastRemediationStatus == AV.RemediationStatus.Started)
      {
        InfoBannerMessage = Translation.Translate("QuarantineStatusBarScanInProgressTitle");
        InfoBannerSubMessage = Translation.Translate("QuarantineStatusBarScanInProgressSubtitle");
        StatusBarStyle = StatusBarStyle.Scan;
        return;
      }
      if (_items != null && _items.Count > 0)
      {
        // Singular and plural texts are chosen by count: one item uses the keys ending in 1, and
        // two or more use the plain keys. The count is then put into the message with
        // string.Format.
        var infoBannerMessage = _items.Count == 1 ?
          Translation.Translate("AvQuarantineItemCountStatus1") :
          Translation.Translate("AvQuarantineItemCountStatus");

        InfoBannerMessage = string.Format(infoBannerMessage, _items.Count);

        InfoBannerSubMessage = _items.Count == 1 ?
          Translation.Translate("AvQuarantineStoredItemsSubMessage1") :
          Translation.Translate("AvQuarantineStoredItemsSubMessage");

        StatusBarStyle = StatusBarStyle.ScanWithRecommendedInformation;
      }
      else
      {
        InfoBannerMessage = Translation.Translate("AvQuarantineNoItems");
        InfoBannerSubMessage = null;
        StatusBarStyle = StatusBarStyle.ScanWithoutRecommendation;
      }
    }

    private void ShowProgress(string text)
    {
      // Calling this again while progress is already shown does nothing, so the start time and
      // dialog of the running operation are kept.
      if (IsProgressShown)
      {
        return;
      }

      IsProgressShown = true;
      // Start time that the result handlers measure against _minTimeForAction.
      _timeStartedAction = DateTime.Now;

      // The progress dialog is created and shown on the UI thread, because this can be called from
      // a dialog callback.
      UiThreadDispatcher.Invoke(() =>
      {
        var restoreProgressViewModel = ViewModel.GetViewModel<QuarantineRestoreProgressViewModel>();
        restoreProgressViewModel.ProgressText = text;

        _messageBox.Show(restoreProgressViewModel);
      });

      KnownCategories.Security.ReportProgress(Progress.Started);
      // Sends the parent tile an indeterminate progress state, keyed by the view key of the
      // quarantine's parent view model.
      Messenger.Default.Send(new TileProgressMessage
      {
        Progress = 0.0,
        Cancelled = false,
        ProgressState = TaskbarItemProgressState.Indeterminate,
        ProxyViewKey = _viewResolver.GetViewKey(QuarantineViewModel.ParentViewModel.GetType())
      });
    }

    private void HideProgress()
    {
      if (!IsProgressShown)
      {
        return;
      }

      // The flag is cleared before the dialog closes, so a second call returns early. This matters
      // because result handlers call this method from worker threads.
      IsProgressShown = false;

      UiThreadDispatcher.Invoke(() => { _messageBox.Close(); });

      // Ends the tile progress at 1.0 with no taskbar state, mirroring the message from
      // ShowProgress.
      Messenger.Default.Send(new TileProgressMessage
      {
        Progress = 1.0,
        Cancelled = false,
        ProgressState = TaskbarItemProgressState.None,
        ProxyViewKey = _viewResolver.GetViewKey(QuarantineViewModel.ParentViewModel.GetType())
      });
    }

    public override void OnShowView(object previousViewModel)
    {
      base.OnShowView(previousViewModel);
      _isShown = true;

      var remediationStatusResult = _remediationServiceClient.GetStatus();
      // A failed status query is treated as NotStarted, so the banner falls back to the item
      // count.
      _lastRemediationStatus = remediationStatusResult.IsSuccess() ? remediationStatusResult.Status : AV.RemediationStatus.NotStarted;
      _remediationServiceClient.StatusChanged += OnRemediationStatusChanged;

      UpdateStatusBar();

      // While an operation is running, the list and the subscriptions survived the last hide, so
      // no new fetch is started.
      if (IsProgressShown)
      {
        return;
      }

      _antivirusQuarantine.ItemsChanged += OnItemsChanged;
      _antivirusQuarantine.ItemsReady += OnItemsReady;
      // The fetch runs on a worker task, and the result arrives through ItemsReady in
      // OnItemsReady.
      Task.Run(() => _antivirusQuarantine.GetQuarantineItems());
    }

    public override void OnViewIsShown()
    {
      base.OnViewIsShown();

      // The columns are cleared first so that rebuilding them does not add a second set.
      ColumnCollection.Clear();
      InitializeColumns();
    }

    public override void OnStartHidingView(object newViewModel)
    {
      _isShown = false;

      // A running restore or delete keeps the list and ItemsChanged subscribed, so its result
      // handler and the next refresh still have state to work with.
      if (!IsProgressShown)
      {
        CleanUpView();
      }

      base.OnStartHidingView(newViewModel);
    }

    protected override void OnLanguageChanged()
    {
      base.OnLanguageChanged();

      if (!_isShown)
      {
        return;
      }

      ColumnCollection.Clear();
      InitializeColumns();
      UpdateStatusBar();
    }

    private void OnRemediationStatusChanged(object sender, AV.RemediationStatusEventArgs e)
    {
      // Can be raised off the UI thread, and the banner properties raise change notifications from
      // here.
      _lastRemediationStatus = e.Status;
      UpdateStatusBar();
    }

    /// <summary>
    /// Minimum time the progress dialog stays up; if a result arrives 300 ms after ShowProgress,
    /// the handler sleeps the remaining 700 ms.
    /// </summary>
    private readonly TimeSpan _minTimeForAction = TimeSpan.FromMilliseconds(1000);
    private DateTime _timeStartedAction = DateTime.Now;

    private void AntivirusOnItemsDeleted(object sender, AV.QuarantineDeleteResultArgs args)
    {
      var timeDiff = DateTime.Now - _timeStartedAction;
      if (timeDiff < _minTimeForAction)
      {
        // This blocks the thread that raised the event, not the UI thread, unless the service
        // raises the event on the UI thread.
        Thread.Sleep(_minTimeForAction - timeDiff);
      }

      // One-shot handler: it removes itself so that a later delete does not run it twice.
      _antivirusQuarantine.ItemsDeleted -= AntivirusOnItemsDeleted;

      // The result counts as Failed if even one item could not be deleted.
      TelemetryService.QuarantineUsed(new QuarantineUsedArgs
      {
        QuarantineType = QuarantineUsedType.delete,
        Deleted = args.Deleted,
        Result = args.FailedToDelete > 0 ? OperationResult.Failed : OperationResult.Success
      });

      HideProgress();
    }

    private void OnItemsChanged(object sender, DefaultArgs e)
    {
      // OnItemsReady removes itself after each run, so every change notice has to add it again
      // before asking for the items.
      _antivirusQuarantine.ItemsReady += OnItemsReady;
      _antivirusQuarantine.GetQuarantineItems();
    }

    private void OnItemsReady(object sender, AV.QuarantineListArgs e)
    {
      // One-shot: each request gets exactly one rebuild.
      _antivirusQuarantine.ItemsReady -= OnItemsReady;

      // Checked Ids from the old list carry over. If A and C were checked and the new list holds A
      // and B, only A stays checked.
      var checkedIds = new HashSet<string>((_items?.Where(x => x.IsChecked).Select(x => x.ServiceItem.Id)) ?? Enumerable.Empty<string>());
      var items = new List<QuarantineItem>();
      foreach (var serviceItem in e.Items)
      {
        var item = new QuarantineItem(serviceItem, _defaultBrowserLauncher, Logger)
        {
          IsChecked = checkedIds.Contains(serviceItem.Id)
        };
        item.PropertyChanged += ItemOnPropertyChanged;
        items.Add(item);
      }

      _items = items;

      UpdateStatusBar();
      // The view is rebuilt over the new list object, so bindings must be told about ItemsView.
      ItemsView = CollectionViewSource.GetDefaultView(_items) as ListCollectionView;

      RaisePropertyChanged(nameof(GlobalIsChecked));
      RaisePropertyChanged(nameof(HasItems));
      RaisePropertyChanged(nameof(ItemsView));
      RaisePropertyChanged(nameof(IsUpsellBannerShown));

      // Command states are refreshed on the UI thread, because this handler can run on a worker
      // thread.
      UiThreadDispatcher.BeginInvoke(() =>
      {
        RestoreCommand.UpdateCommand();
        DeleteCommand.UpdateCommand();
      });
    }

    private void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Any property change on an item re-evaluates the header checkbox and both commands'
      // can-execute states.
      RaisePropertyChanged(nameof(GlobalIsChecked));
      RestoreCommand.UpdateCommand();
      DeleteCommand.UpdateCommand();
    }


    private void AntivirusOnItemsRestored(object sender, AV.RestoreResultArgs args)
    {
      var timeDiff = DateTime.Now - _timeStartedAction;
      if (timeDiff < _minTimeForAction)
      {
        Thread.Sleep(_minTimeForAction - timeDiff);
      }

      // One-shot, like the delete handler.
      _antivirusQuarantine.ItemsRestored -= AntivirusOnItemsRestored;

      // The done page gets the result and the restored paths and is made active synchronously on
      // the UI thread. The progress dialog then closes 500 ms later on a worker task.
      UiThreadDispatcher.Invoke(() =>
      {
        var vm = ViewModel.GetViewModel<QuarantineDoneViewModel>();
        vm.RestoreResult = args;
        vm.Items = GetRestoredItems(_restoreItems, args);
        QuarantineViewModel?.SetActivePage<QuarantineDoneViewModel>();
      });

      Task.Run(() =>
      {
        Thread.Sleep(500);
        HideProgress();
      });

      // Deleted is filled from RestoredToSource, and Failed is reported if any single item failed
      // to restore.
      TelemetryService.QuarantineUsed(new QuarantineUsedArgs
      {
        QuarantineType = QuarantineUsedType.restore,
        Deleted = args.RestoredToSource,
        Result = args.RestoreFailed > 0 ? OperationResult.Failed : OperationResult.Success
      });

    }

    public string InfoBannerMessage
    {
      get { return _infoBannerMessage; }
      set
      {
        _infoBannerMessage = value;
        RaisePropertyChanged(nameof(InfoBannerMessage));
      }
    }

    public StatusBarStyle StatusBarStyle
    {
      get { return _statusBarStyle; }
      set
      {
        _statusBarStyle = value;
        RaisePropertyChanged(nameof(StatusBarStyle));
      }
    }

    public string InfoBannerSubMessage
    {
      get
      {
        return _infoBannerSubMessage;
      }
      set
      {
        _infoBannerSubMessage = value;
        RaisePropertyChanged(nameof(InfoBannerSubMessage));
      }
    }

    /// <summary>
    /// False both before the first load and for an empty list.
    /// </summary>
    public bool HasItems => _items != null && _items.Count > 0;

    public bool? GlobalIsChecked
    {
      get
      {
        // Three states: true when all items are checked, null when only some are, false when none
        // are or no list exists. For an empty list All is vacuously true, so the result is true.
        if (_items == null)
        {
          return false;
        }
        if (_items.All(i => i.IsChecked))
        {
          return true;
        }
        if (_items.Any(i => i.IsChecked))
        {
          return null;
        }
        return false;
      }
      set
      {
        // A true or false value sets every item, and each item's change comes back through
        // ItemOnPropertyChanged. A null from the indeterminate state becomes false through a
        // second call, which clears every item.
        RaisePropertyChanged(nameof(GlobalIsChecked));
        if (value.HasValue)
        {
          _items?.ForEach(i => i.IsChecked = value.Value);
        }
        else
        {
          GlobalIsChecked = false;
        }
      }
    }

    /// <summary>
    /// A new list is built on every get, so raising ButtonItems after a language change picks up
    /// the new translation. Only Restore is offered here.
    /// </summary>
    public List<ButtonItem> ButtonItems => new List<ButtonItem>
    {
      new ButtonItem(Translation.Translate("AvQuarantineRestore"), RestoreCommand, "RestoreButton"),
    };

    /// <summary>
    /// Set and cleared only by ShowProgress and HideProgress; it also decides whether hiding the
    /// view tears the list down.
    /// </summary>
    public bool IsProgressShown { get; private set; }

    public bool IsUpsellBannerShown => _rtpBannerContext.IsActive && HasItems;

    void RestoreConfirm()
    {
      // With more than one checked item the plural warning is used. A single item uses the key
      // ending in 1.
      var message = _items.Count(i => i.IsChecked) > 1 ? Translation.Translate("AvQuarantineRestoreWarning") : Translation.Translate("AvQuarantineRestoreWarning1");
      var dialogTitle = string.Empty;

      _messageBox.Show(ViewModel.GetViewModel<RestoreItemConfirmationViewModel>(), message, dialogTitle, args =>
      {
        if (args.Result != ModalDialogResult.Yes)
        {
          return;
        }

        // Progress is shown before the restore call, so the start time is recorded before any
        // result can arrive.
        ShowProgress(Translation.Translate("AvQuarantineRestoring"));

        // The snapshot and the subscription are made before RestoreItems, so even a quick result
        // finds both the handler and the item list.
        _restoreItems = _items.Where(i => i.IsChecked).Select(i => i.ServiceItem).ToList();
        _antivirusQuarantine.ItemsRestored += AntivirusOnItemsRestored;
        _antivirusQuarantine.RestoreItems(new AV.QuarantineRestoreArgs
        {
          WhitelistItems = true,
          Items = _restoreItems.Select(i => i.Id).ToList()
        });
      });
    }

    void DeleteConfirm()
    {
      // Same singular and plural choice as restore, by the count of checked items.
      var message = _items.Count(i => i.IsChecked) > 1 ? Translation.Translate("AvQuarantineDeleteConfirmation") : Translation.Translate("AvQuarantineDeleteConfirmation1");

      _messageBox.Show(ViewModel.GetViewModel<DeleteCancelDialogViewModel>(), message, null, args =>
      {
        if (args.Result != ModalDialogResult.Yes)
        {
          return;
        }

        ShowProgress(Translation.Translate("AvQuarantineDeleting"));

        // The handler is subscribed before DeleteItems, so a quick result is not missed. The Ids
        // are taken from the items checked at the moment of confirmation.
        _antivirusQuarantine.ItemsDeleted += AntivirusOnItemsDeleted;
        _antivirusQuarantine.DeleteItems(new AV.QuarantineItemListArgs { Items = _items.Where(i => i.IsChecked).Select(i => i.ServiceItem.Id).ToList() });
      });
    }

  }
}
