/*
 * Wraps one ExtendedProduct as a bindable row in the update list. The constructor copies the
 * product's id, name, versions, severity and manual update URL, builds the first state object
 * through the state factory and converts the icon. The icon is rebuilt whenever the color scheme
 * changes. Workflow progress arrives through UpdateState, which asks the current state object for
 * a transition and swaps in the result only when a new instance comes back. The Is* flags are all
 * computed from the current state's Value, so each swap must re-announce every one of them.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Converters;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using JetBrains.Annotations;
using System.Windows.Media;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList
{
  internal sealed class AppViewModel : NotifyPropertyChangedBase, IAppViewModel
  {
    /// <summary>
    /// Guards the read-transition-write of _state in UpdateState; change notifications are raised
    /// after the lock is released.
    /// </summary>
    private readonly object _stateLocker = new object();

    private string _currentVersion;
    /// <summary>
    /// Rows start selected, so every app in a new list is checked for updating.
    /// </summary>
    private bool _isSelected = true;
    private string _latestAvailableVersion;
    private ProductUpdateSeverity _updateSeverity;
    private IStateViewModel _state;
    private ImageSource _icon;

    public AppViewModel(
      [NotNull] IStateViewModelFactory stateViewModelFactory,
      [NotNull] IProductIconToImageConverter iconToImageConverter,
      [NotNull] IColorSchemeSelector colorSchemeSelector,
      [NotNull] ExtendedProduct product)
    {
      Guard.NotNull(product, nameof(product));
      Id = product.Id;
      Name = product.Name;
      InitialState = product.State;

      CurrentVersion = product.ProductVersion?.DisplayVersion;
      LatestAvailableVersion = product.GetLatestAvailableVersionString();
      UpdateSeverity = product.ProductUpdateSeverity;
      ManualUpdateUrl = product.ManualUpdateUrl;

      State = stateViewModelFactory.Create(InitialState, Id, ManualUpdateUrl);
      _icon = iconToImageConverter.Convert(product.ProductIcon);

      // We need to change the Icon to the adequate color scheme icon when the dark mode is activated/deactivated
      colorSchemeSelector.ColorSchemeChanged += (sender, args) =>
      {
        Icon = iconToImageConverter.Convert(product.ProductIcon);
      };
    }

    public string Name { get; set; }

    public ProductIdentifier Id { get; set; }

    public ImageSource Icon
    {
      get => _icon;
      set => SetProperty(ref _icon, value);
    }

    public Uri ManualUpdateUrl { get; set; }

    public bool IsSelected
    {
      get => _isSelected;
      set => SetProperty(ref _isSelected, value);
    }

    public string CurrentVersion
    {
      get => _currentVersion;
      set => SetProperty(ref _currentVersion, value);
    }

    public string LatestAvailableVersion
    {
      get => _latestAvailableVersion;
      set => SetProperty(ref _latestAvailableVersion, value);
    }

    /// <summary>
    /// RestartRequired is added explicitly, so an app waiting for a restart reports as up to date.
    /// </summary>
    public bool IsUpToDate => _state.Value.IsUpToDate() || _state.Value is AppWorkflowState.RestartRequired;

    public bool IsOutdated => _state.Value is AppWorkflowState.Outdated;

    public bool IsUpdating => _state.Value is AppWorkflowState.Updating or AppWorkflowState.Queued;

    public bool IsRestartRequired => _state.Value is AppWorkflowState.RestartRequired;

    public AppWorkflowState InitialState { get; set; }
    public IStateViewModel State
    {
      get => _state;
      private set
      {
        if (!SetProperty(ref _state, value))
        {
          return;
        }

        RaisePropertyChanged(nameof(IsUpToDate));
        RaisePropertyChanged(nameof(IsOutdated));
        RaisePropertyChanged(nameof(IsUpdating));
        RaisePropertyChanged(nameof(IsUpdatedInCurrentSession));
        RaisePropertyChanged(nameof(IsRestartRequired));
      }
    }

    /// <summary>
    /// True for apps that were not up to date when the row was built and are up to date now.
    /// Because IsUpToDate also accepts RestartRequired, the middle check keeps restart-pending apps
    /// out.
    /// </summary>
    public bool IsUpdatedInCurrentSession => !InitialState.IsUpToDate() && _state.Value != AppWorkflowState.RestartRequired && IsUpToDate;

    public ProductUpdateSeverity UpdateSeverity
    {
      get => _updateSeverity;
      set => SetProperty(ref _updateSeverity, value);
    }

    /// <summary>
    /// Writes _state directly rather than through the State setter, so it announces State and every
    /// derived flag itself.
    /// </summary>
    public void UpdateState(AppWorkflowState newState)
    {
      var hasChanged = false;
      lock (_stateLocker)
      {
        var nextState = _state.ApplyTransition(newState);
        // ApplyTransition signals no change by returning the same instance, so reference identity
        // decides whether anything is announced.
        if (!ReferenceEquals(_state, nextState))
        {
          hasChanged = true;
          _state = nextState;
        }
      }

      if (hasChanged)
      {
        RaisePropertyChanged(nameof(State));
        RaisePropertyChanged(nameof(IsUpToDate));
        RaisePropertyChanged(nameof(IsOutdated));
        RaisePropertyChanged(nameof(IsUpdating));
        RaisePropertyChanged(nameof(IsUpdatedInCurrentSession));
        RaisePropertyChanged(nameof(IsRestartRequired));
      }

      // Checked even when no transition happened; once the app counts as updated this session, the
      // shown current version becomes the latest available one.
      if (IsUpdatedInCurrentSession)
      {
        CurrentVersion = LatestAvailableVersion;
      }
    }
  }
}
