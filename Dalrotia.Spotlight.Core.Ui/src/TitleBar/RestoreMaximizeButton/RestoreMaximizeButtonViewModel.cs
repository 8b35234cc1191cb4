/*
 * Restore/maximize button view model that shows the button only while the shared title bar actions
 * include the Restore bit; it holds no command.
 */
using System;
using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.Core.Ui.TitleBar.RestoreMaximizeButton
{
    internal sealed class RestoreMaximizeButtonViewModel : DisposableViewModel, IRestoreMaximizeButtonViewModel
    {
        private bool _isVisible;

        public RestoreMaximizeButtonViewModel(ITitleBarModel titleBarModel)
        {
            // Recomputed on each actions update from the shared title bar model.
            AddAnchor(titleBarModel.ActionsProperty.Subscribe(a => IsVisible = a.HasFlag(TitleBarActions.Restore)));
        }

        public bool IsVisible
        {
            get => _isVisible;
            private set => SetProperty(ref _isVisible, value);
        }
    }
}
