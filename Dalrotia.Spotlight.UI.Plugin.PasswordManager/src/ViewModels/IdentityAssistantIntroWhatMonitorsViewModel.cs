/*
 * Sub page view model holding nine title-only info items whose localization ids end in 1, 3, 5, 7,
 * 9, 2, 4, 6, 8, in that order. Their descriptions are empty, and IsSelected notifies only when
 * the value actually changes.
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
    public sealed class IdentityAssistantIntroWhatMonitorsViewModel : BindableBase, ISubPage
    {
        private bool _isSelected;

        public IdentityAssistantIntroWhatMonitorsViewModel()
        {
            WhatMonitorsItems = new ObservableCollection<InfoItem>(new[] { 1, 3, 5, 7, 9, 2, 4, 6, 8 }
                .Select(i => new InfoItem($"IdentityAssistantIntroView3Item{i}")));
        }

        public ObservableCollection<InfoItem> WhatMonitorsItems { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
