/*
 * Backs the picker where users choose apps to exclude from updates. AvailableApps is filled at
 * construction with detected products whose ids are not already excluded. The list grows again
 * when the settings model reports an exclusion removed. It shrinks when OnAdd moves the checked
 * items into the exclusion list. Show clears old checkmarks before opening.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Models.Settings;
using DynamicData;
using JetBrains.Annotations;
using Prism.Commands;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.Settings.Exclusion
{
  public class SoftwareUpdaterSelectAppsListViewModel : BindableBase
  {
    private readonly ISelectAppsListItemFactory _listItemFactory;
    private readonly ISoftwareUpdaterSettingsModel _settingsModel;

    private bool _isOpen;

    public ObservableCollection<SelectAppsListItem> AvailableApps { get; } = new ObservableCollection<SelectAppsListItem>();

    public SoftwareUpdaterSelectAppsListViewModel(
      [NotNull] ISelectAppsListItemFactory listItemFactory,
      [NotNull] ISoftwareUpdaterSettingsModel settingsModel)
    {
      _listItemFactory = listItemFactory;
      _settingsModel = settingsModel;
      Initialize();
    }

    public bool IsOpen
    {
      get => _isOpen;
      set => SetProperty(ref _isOpen, value);
    }

    /// <summary>
    /// A new DelegateCommand is created on each read of AddCommand and of CancelCommand.
    /// </summary>
    public ICommand AddCommand => new DelegateCommand(OnAdd);

    public ICommand CancelCommand => new DelegateCommand(() => IsOpen = false);

    // This method resets the selection and open the SelectAppsList window.
    public void Show()
    {
      ResetSelection();
      IsOpen = true;
    }

    private void Initialize()
    {
      _settingsModel.ExcludedProductRemoved += OnExcludedProductRemoved;

      var allDetected = _settingsModel.GetDetectedProducts();
      // Ids go into a hash set, so the filter relies on ProductIdentifier equality and hashing.
      var excludedProducts = _settingsModel.GetExcludedProducts().Select(product => product.Id).ToHashSet();
      var filteredApps = allDetected.Where(detected => !excludedProducts.Contains(detected.Id))
        .Select(product => _listItemFactory.Create(product));

      AvailableApps.Clear();
      AvailableApps.AddRange(filteredApps);
    }

    // This method is triggering, when an "Add Back" button is click and a selected applcation is deleted from exclusion list.
    private void OnExcludedProductRemoved(object sender, SoftwareUpdaterExcludedProductRemovedEventArgs e)
    {
      // A product that is no longer among the detected products cannot be rebuilt as a list item,
      // so the event is ignored for it.
      var removedProduct = _settingsModel.GetDetectedProducts().FirstOrDefault(product => Equals(product.Id, e.ProductId));

      if (removedProduct == null)
      {
        return;
      }

      AvailableApps.Add(_listItemFactory.Create(removedProduct));
    }

    // This method is triggering, when an "Add" button is click, a selected app from "Select apps" list window is moved to exclusion list.
    private void OnAdd()
    {
      var allDetected = _settingsModel.GetDetectedProducts();

      var selectedApps = AvailableApps.Where(app => app.IsSelected).ToList();

      // Matches checked items to detected products by Id. A checked item with no detected match is
      // neither excluded nor removed, and it stays in the list still checked.
      var appsToMove = allDetected
        .Join(selectedApps, detected => detected.Id, excluded => excluded.Id, (detected, excluded) => (detected, excluded))
        .ToArray();

      _settingsModel.ExcludeProducts(appsToMove.Select(tuple => tuple.detected));
      // Removes the list items paired in the join, after the model has recorded their exclusion.
      AvailableApps.RemoveMany(appsToMove.Select(tuple => tuple.excluded));
      IsOpen = false;
    }

    private void ResetSelection()
    {
      AvailableApps.Where(app => app.IsSelected).ForEach(app => app.IsSelected = false);
    }
  }
}
