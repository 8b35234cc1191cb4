/*
 * Minimize button view model whose IsVisible follows the Minimize bit of the shared title bar
 * actions; it carries no command of its own.
 */
using System;
using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.Core.Ui.TitleBar.MinimizeButton
{
    internal sealed class MinimizeButtonViewModel : DisposableViewModel, IMinimizeButtonViewModel
    {
        private bool _isVisible;

        public MinimizeButtonViewModel(ITitleBarModel titleBarModel)
        {
            // Recomputed on every actions update; the private setter leaves this subscription as
            // the only source of the value.
            AddAnchor(titleBarModel.ActionsProperty.Subscribe(a => IsVisible = a.HasFlag(TitleBarActions.Minimize)));
        }

        public bool IsVisible
        {
            get => _isVisible;
            private set => SetProperty(ref _isVisible, value);
        }
    }
}
