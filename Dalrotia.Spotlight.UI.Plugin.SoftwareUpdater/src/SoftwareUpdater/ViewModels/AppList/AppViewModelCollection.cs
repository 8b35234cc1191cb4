/*
 * Holds a fixed list of app rows and keeps bindable aggregates over them: the outdated and
 * updating counts, whether all or any outdated apps are selected, the highest update severity, and
 * whether nothing was updatable at load time. The inner ObservableCollection is created in the
 * base call and never kept, so membership cannot change after construction and each row's
 * PropertyChanged handler is attached exactly once. UpdateStates pushes new workflow states into
 * matching rows, recounts, then raises StatesUpdated. Selection aggregates are also refreshed
 * whenever a row reports IsSelected or IsOutdated changing.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Interface.Extensions;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList
{
  public sealed class AppViewModelCollection : ReadOnlyObservableCollection<IAppViewModel>
  {
    private bool _areAllOutdatedSelected;
    private bool _isAnyOutdatedSelected;
    private int _outdatedCount;
    private int _updatingCount;

    public AppViewModelCollection() : this(Array.Empty<IAppViewModel>())
    {

    }

    public AppViewModelCollection(System.Collections.Generic.IEnumerable<IAppViewModel> apps)
      : base(new ObservableCollection<IAppViewModel>(apps))
    {
      // Computed once from each row's InitialState, so later state changes never alter it; an
      // empty list yields true.
      AreAllUpdatedInPreviousSessions = !this.Any(app => app.InitialState.IsUpdatable());
      // Highest severity as ordered by ProductUpdateSeverityComparer; an empty list falls back to
      // the enum's default value.
      MaxSeverity = this.Count > 0
        ? this.Select(app => app.UpdateSeverity).OrderByDescending(severity => severity, ProductUpdateSeverityComparer.Instance).First()
        : default;
      UpdateProperties();

      this.ForEach(app => app.PropertyChanged += OnAppPropertyChanged);
    }

    public int OutdatedCount
    {
      get => _outdatedCount;
      set
      {
        if (SetProperty(ref _outdatedCount, value))
        {
          OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasOutdatedApps)));
        }
      }
    }

    public bool HasOutdatedApps => OutdatedCount > 0;

    public int UpdatingCount
    {
      get => _updatingCount;
      set
      {
        if (SetProperty(ref _updatingCount, value))
        {
          OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasUpdatingApps)));
        }
      }
    }

    public bool HasUpdatingApps => UpdatingCount > 0;

    public ProductUpdateSeverity MaxSeverity { get; }

    public bool AreAllOutdatedSelected
    {
      get => _areAllOutdatedSelected;
      private set => SetProperty(ref _areAllOutdatedSelected, value);
    }

    public bool IsAnyOutdatedSelected
    {
      get => _isAnyOutdatedSelected;
      private set => SetProperty(ref _isAnyOutdatedSelected, value);
    }

    public bool AreAllUpdatedInPreviousSessions { get; }

    /// <summary>
    /// Rows whose Id is missing from the dictionary keep their state. A null dictionary returns
    /// early without recounting or raising StatesUpdated.
    /// </summary>
    public void UpdateStates(System.Collections.Generic.IDictionary<ProductIdentifier, AppWorkflowState> states)
    {
      if (states is null)
      {
        return;
      }

      foreach (var app in this)
      {
        if (states.TryGetValue(app.Id, out var state))
        {
          app.UpdateState(state);
        }
      }

      // Counts are recomputed once after all rows are updated rather than once per row.
      UpdateProperties();

      StatesUpdated?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler StatesUpdated;

    private void UpdateProperties()
    {
      OutdatedCount = this.Count(app => app.IsOutdated);
      UpdatingCount = this.Count(app => app.IsUpdating);

      UpdateSelected();
    }

    private void UpdateSelected()
    {
      if (HasOutdatedApps)
      {
        var selectedOutdatedAppCount = this.Count(app => app.IsOutdated && app.IsSelected);

        // Example: 3 outdated apps with 2 of them selected gives AreAllOutdatedSelected false and
        // IsAnyOutdatedSelected true.
        AreAllOutdatedSelected = selectedOutdatedAppCount == OutdatedCount;
        IsAnyOutdatedSelected = selectedOutdatedAppCount > 0;
        return;
      }

      // Without this branch an empty outdated set would compare 0 == 0 and report all outdated
      // apps as selected.
      AreAllOutdatedSelected = false;
      IsAnyOutdatedSelected = false;
    }

    private void OnAppPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(IAppViewModel.IsSelected) || e.PropertyName == nameof(IAppViewModel.IsOutdated))
      {
        UpdateSelected();
      }
    }

    /// <summary>
    /// Compares with the default equality comparer and raises PropertyChanged through the
    /// collection's own OnPropertyChanged only when the value differs, returning whether it did so
    /// that callers can announce dependent properties.
    /// </summary>
    private bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
    {
      if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(storage, value))
      {
        return false;
      }

      storage = value;
      OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
      return true;
    }
  }
}
