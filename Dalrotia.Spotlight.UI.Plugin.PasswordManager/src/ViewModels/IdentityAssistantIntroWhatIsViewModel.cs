/*
 * Sub page view model listing three title and description pairs, built from localization ids
 * numbered 1 to 3. The intro page carousel sets its IsSelected flag, and SetProperty raises a
 * change notification only when the value actually changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using DryIocAttributes;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels
{
    [Export]
    public sealed class IdentityAssistantIntroWhatIsViewModel : BindableBase, ISubPage
    {
        private bool _isSelected;

        public IdentityAssistantIntroWhatIsViewModel()
        {
            WhatIsItems = new ObservableCollection<InfoItem>(Enumerable.Range(1, 3)
                .Select(i => new InfoItem($"IdentityAssistantIntroView2ItemTitle{i}",
                    $"IdentityAssistantIntroView2ItemDesc{i}")));
        }

        public ObservableCollection<InfoItem> WhatIsItems { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
