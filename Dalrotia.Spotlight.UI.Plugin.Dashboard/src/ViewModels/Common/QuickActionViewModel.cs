using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Common
{
    /// <summary>
    /// A quick action as the dashboards show it: its labels follow the action's feeds and are
    /// translated again after a language switch.
    /// </summary>
    internal sealed class QuickActionViewModel : DisposableViewModel, IQuickActionViewModel
    {
        private readonly IQuickAction _action;
        private ILabelViewModel _titleLabel;
        private ILabelViewModel _descriptionLabel;
        private ILabelViewModel _commandLabel;
        private bool _hasError;

        public QuickActionViewModel(IQuickAction action, ITranslator translator)
        {
            _action = action;
            IObservable<Unit> languageFeed = translator.LanguageChangeFeed.StartWith(Unit.Default);

            IObservable<ILabelViewModel> Translated(IObservable<ILabel> labels) =>
                labels.CombineLatest(languageFeed, (label, _) => (ILabelViewModel)new LabelViewModel(label, translator));

            AddAnchors(
                Translated(action.TitleFeed).Subscribe(label => TitleLabel = label),
                Translated(action.DescriptionFeed).Subscribe(label => DescriptionLabel = label),
                Translated(action.CommandFeed).Subscribe(label => CommandLabel = label),
                action.HasErrorFeed.Subscribe(hasError => HasError = hasError));
        }

        public ILabelViewModel TitleLabel
        {
            get => _titleLabel;
            private set => SetProperty(ref _titleLabel, value);
        }

        public ILabelViewModel DescriptionLabel
        {
            get => _descriptionLabel;
            private set => SetProperty(ref _descriptionLabel, value);
        }

        public ILabelViewModel CommandLabel
        {
            get => _commandLabel;
            private set => SetProperty(ref _commandLabel, value);
        }

        /// <summary>
        /// The name of the action's icon resource.
        /// </summary>
        public object Icon => _action.IconId;

        public bool IsExternal => _action.IsExternal;

        public ICommand Command => _action.Command;

        public bool HasError
        {
            get => _hasError;
            private set => SetProperty(ref _hasError, value);
        }
    }
}
