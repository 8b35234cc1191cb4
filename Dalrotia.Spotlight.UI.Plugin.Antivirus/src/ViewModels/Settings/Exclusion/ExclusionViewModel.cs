/*
 * Backs an editable exclusion list. On construction it loads items from the repository sorted by
 * display name. Its add and remove commands change the repository first and touch the visible
 * Items only when the repository reports success. New items come from the item factory and are
 * skipped when null or when an item with the same Value is already listed. Title, description,
 * button and tooltip texts are translated on each read, and a language change re-raises their
 * change notifications so bound views read them again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Styles;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion
{
    internal class ExclusionViewModel : DisposableViewModel, IExclusionViewModel
    {
        private readonly IExclusionTextResources   _textResources;
        private readonly ITranslationManager       _translationManager;
        private readonly IExclusionItemFactory     _exclusionItemFactory;
        private readonly IExclusionItemRepository  _exclusionItemRepository;
        private readonly ICommand                  _addCommand;
        private readonly ICommand                  _removeCommand;

        public ObservableCollection<IExclusionItem> Items {
            get;
        } = new ObservableCollection<IExclusionItem>();

        public ExclusionViewModel(
            ITranslationManager      translationManager,
            IExclusionItemFactory    exclusionItemFactory,
            IExclusionItemRepository exclusionItemRepository,
            IExclusionTextResources  textResources)
        {
            _translationManager       = Guard.NotNull(translationManager, nameof(translationManager)); 
            _exclusionItemFactory     = Guard.NotNull(exclusionItemFactory, nameof(exclusionItemFactory));
            _exclusionItemRepository  = Guard.NotNull(exclusionItemRepository, nameof(exclusionItemRepository));
            _textResources            = Guard.NotNull(textResources, nameof(textResources));

            // Each language change only raises property-changed for the four text properties; the
            // texts themselves are recomputed on the next read.
            AddAnchor(_translationManager.LanguageChangeFeed.Subscribe((_) => RefreshTranslations()));
            _addCommand = new DelegateCommand(this.Add());
            _removeCommand = new DelegateCommand<IExclusionItem>(this.Remove());

            // Sorting happens only here; items added later go to the top, so the list is ordered
            // by display name only until the first add.
            Items.AddRange(_exclusionItemRepository.LoadItems().OrderBy((item) => item.DisplayName));
        }

        /// <summary>
        /// An empty or whitespace loc id gives an empty string without calling the translator; the
        /// same rule holds for the three texts below.
        /// </summary>
        public String Title =>
            !string.IsNullOrWhiteSpace(_textResources.TitleLocId) ? _translationManager.Translate(_textResources.TitleLocId) : string.Empty;

        public String Description => 
            !string.IsNullOrWhiteSpace(_textResources.DescriptionLocId) ? _translationManager.Translate(_textResources.DescriptionLocId) : string.Empty;
        
        public String ButtonText =>
            !string.IsNullOrWhiteSpace(_textResources.ButtonTextLocId) ? _translationManager.Translate(_textResources.ButtonTextLocId) : string.Empty;

        public String ToolTipText =>
            !string.IsNullOrWhiteSpace(_textResources.ToolTipTextLocId) ? _translationManager.Translate(_textResources.ToolTipTextLocId) : string.Empty;
        
        public ICommand AddItem      => _addCommand;

        public ICommand RemoveItem   => _removeCommand;


        /// <summary>
        /// Returns a lambda so the DelegateCommand holds it; the lambda runs each time the command
        /// executes.
        /// </summary>
        private Action Add()
        {
            return () =>
            {
                IExclusionItem item = _exclusionItemFactory.CreateExclusionItem();

                if (item == null)
                    return;

                // Duplicates are judged by Value with case-sensitive ordinal string equality, so
                // "C:\Temp" and "c:\temp" count as different entries.
                if (IsAlreadyPresentInList(item))
                    return;

                // The item is shown only if the repository accepted it, which keeps Items in step
                // with what was stored.
                if (_exclusionItemRepository.AddItem(item))
                    Items.Insert(0, item);
            };
        }

        private Action<IExclusionItem> Remove()
        {
            return (IExclusionItem selectedItem) =>
            {
                // A failed repository removal leaves the item in the list.
                if (_exclusionItemRepository.RemoveItem(selectedItem))
                    Items.Remove(selectedItem);
            };
        }

        private bool IsAlreadyPresentInList(IExclusionItem selectedItem)
        {
            return Items.Any(item => item.Value.Equals(selectedItem.Value));
        }

        private void RefreshTranslations()
        {
            this.RaisePropertyChanged(nameof(Title));
            this.RaisePropertyChanged(nameof(Description));
            this.RaisePropertyChanged(nameof(ButtonText));
            this.RaisePropertyChanged(nameof (ToolTipText));
        }
    }
}
