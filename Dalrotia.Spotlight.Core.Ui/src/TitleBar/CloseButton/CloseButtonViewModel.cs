/*
 * Close button view model: it shows the button only while the shared title bar actions include
 * Close, and it exposes the injected close-window command.
 */
using System;
using Dalrotia.Spotlight.Core.Ui.Commands.CloseWindowCommand;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using System.Windows.Input;

namespace Dalrotia.Spotlight.Core.Ui.TitleBar.CloseButton
{
    internal sealed class CloseButtonViewModel : DisposableViewModel, ICloseButtonViewModel
    {
        private bool _isVisible;

        public CloseButtonViewModel(ITitleBarModel titleBarModel, ICloseWindowCommand closeWindowCommand)
        {
            Command = closeWindowCommand;

            // Each actions value sets IsVisible to whether the Close bit is set, and SetProperty
            // notifies the bound view.
            AddAnchor(titleBarModel.ActionsProperty.Subscribe(a => IsVisible = a.HasFlag(TitleBarActions.Close)));
        }

        public ICommand Command { get; }

        public bool IsVisible
        {
            get => _isVisible;
            private set => SetProperty(ref _isVisible, value);
        }
    }
}
