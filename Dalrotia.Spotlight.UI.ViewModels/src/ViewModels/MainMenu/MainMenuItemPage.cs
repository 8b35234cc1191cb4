/*
 * A view model for one selectable page in the main menu. Its fixed look (icon, text id, margins,
 * height, category, type) comes from a MenuItemDefinition. Selection, hover, progress,
 * notification, badge and hidden state are change-notifying properties. An optional runtime
 * property provider drives IsHidden and ShowBadge through Rx subscriptions. These are kept in a
 * SerialDisposable, replaced whenever a new provider is set, and released by Dispose. Selection
 * and progress work together: selecting hides the progress and notification markers, and leaving a
 * page in mid-download shows progress again.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using IExecutionService = Dalrotia.Functional.IExecutionService<Dalrotia.Spotlight.Common.Interface.Response.StatusType>;
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu
{
    public class MainMenuItemPage : NotifyPropertyChangedBase, IMainMenuItem, IDisposable
    {
        /// <summary>
        /// Holds the current provider's subscriptions. Giving the SerialDisposable a new Disposable
        /// disposes the previous one, so an old provider stops updating this item.
        /// </summary>
        private readonly SerialDisposable _subscription = new SerialDisposable();
        private readonly MenuItemDefinition _definition;
        private readonly IImagePathProvider _imagePathProvider;
        private IRuntimePropertyProvider _runtimePropertyProvider;
        private bool _isSelected;
        /// <summary>
        /// Holds the value IsSelected had just before its most recent set. Select compares it with
        /// the current value.
        /// </summary>
        private bool _wasSelected;
        private bool _isHidden;
        private bool _showBadge;

        public MainMenuItemPage(
            MenuItemDefinition definition,
            IImagePathProvider imagePathProvider)
        {
            _definition = definition;
            _imagePathProvider = imagePathProvider;
            SelectCommand = new InvokeOnceDelegateCommand(Select);
        }

        public Dock MenuDocking { get; set; }

        public Orientation IconStacking => _definition.IconStacking;

        /// <summary>
        /// MainMenuViewModel compares this index between the old and new selection to choose the
        /// animation direction.
        /// </summary>
        public int PageIndex { get; set; }

        public Category Category => _definition.Category;

        public string Name => _definition.Name;

        /// <summary>
        /// Null when the definition has no icon id; otherwise the provider's image path for that
        /// id.
        /// </summary>
        public object Icon => _definition.IconId == null ? null : _imagePathProvider.GetImagePath(_definition.IconId);

        public string TextId => _definition.TextId;

        /// <summary>
        /// Translated on each read. OnLanguageChanged raises a change for this property so bindings
        /// pick up the new language.
        /// </summary>
        public string Text => TranslationManager.Instance.Translate(TextId);

        public Thickness TextMargin => _definition.TextMargin;

        public int EntryHeight => _definition.EntryHeight;

        public bool IsHidden
        {
            get => _isHidden;
            set => SetProperty(ref _isHidden, value);
        }

        public bool ShowBadge
        {
            get => _showBadge;
            set => SetProperty(ref _showBadge, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Recorded before SetProperty even when the value is unchanged, so afterwards
                // equal values mean the last set changed nothing.
                _wasSelected = _isSelected;
                if (SetProperty(ref _isSelected, value))
                {
                    if (value)
                    {
                        ShowNotification = false;
                        ShowProgress = false;
                    }
                    else
                    {
                        // For example, a Progress of 40 shows the progress marker again after
                        // leaving the page. A Progress of 0 or 100 leaves it as it was.
                        if (Progress > 0 && Progress < 100)
                        {
                            // indicate that it is still downloading on unselect
                            ShowProgress = true;
                        }
                    }
                }
            }
        }

        public ICommand SelectCommand { get; }

        public bool AllowsSelection
        {
            get
            {
                // The result is the definition flag AND the provider's IsSelectable. The provider
                // is asked only when the definition allows selection, and it is queried on every
                // read with no change notification.
                bool isSelectable = _definition.AllowsSelection;

                // apply runtime selectable
                if (isSelectable && (_runtimePropertyProvider is not null))
                {
                    isSelectable = _runtimePropertyProvider.IsSelectable();
                }

                return isSelectable;
            }
        }

        public bool IsHovered
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        public bool AllowsContentAnimation => _definition.AllowsContentAnimation;

        public bool ShowProgress
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        public bool ShowNotification
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        public MenuItemType ItemType => _definition.ItemType;

        /// <summary>
        /// Progress in percent [0-100]
        /// </summary>
        public int Progress
        {
            get => GetProperty<int>();
            set => SetProperty(value);
        }

        public IRuntimePropertyProvider PropertyProvider
        {
            set
            {
                // Subscriptions are rebuilt only when SetProperty reports a new provider. Setting
                // the same provider again keeps the existing ones.
                if (SetProperty(ref _runtimePropertyProvider, value))
                {
                    // The badge shows only for ServiceStatus, DangerStatus and Reminder items when
                    // the provider says it is visible; other item types always get false.
                    _subscription.Disposable = new CompositeDisposable
                    {
                        _runtimePropertyProvider
                            .IsItemVisible
                            .Subscribe(isVisible => IsHidden = !isVisible),

                        _runtimePropertyProvider
                            .IsBadgeVisible
                            .Subscribe(isVisible => ShowBadge = ((_definition.ItemType == MenuItemType.ServiceStatus) || (_definition.ItemType == MenuItemType.DangerStatus) || (_definition.ItemType == MenuItemType.Reminder)) && isVisible),
                    };
                }
            }
        }

        public void OnLanguageChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(Text));
        }

        public void UpdateProgress(double progress, bool cancelled)
        {
            // Takes a fraction and stores a truncated percent, for example 0.456 becomes 45 and
            // 1.0 becomes 100.
            Progress = (int)(progress * 100);
            // The progress marker is shown only for an unselected page with progress strictly
            // between 0 and 1.
            ShowProgress = !IsSelected && progress > 0 && progress < 1;

            // A finished download that was not cancelled marks an unselected page with a
            // notification. Selecting the page clears it again through IsSelected.
            if (!cancelled && progress >= 1 && !IsSelected)
            {
                ShowNotification = true;
            }
        }

        public void Dispose()
        {
            _subscription.Dispose();
        }

        /// <summary>
        /// Bound to SelectCommand. When the last IsSelected set was a no-op, SetProperty raised
        /// nothing, so this raises the change by hand.
        /// </summary>
        private void Select()
        {
            // Invoke RaisePropertyChanged if updated by the UI when IsSelected is already set
            // This ensures that unselecting the previous tab and selecting the same tab happens
            if (_wasSelected == _isSelected)
            {
                RaisePropertyChanged(nameof(IsSelected));
            }
        }
    }
}
