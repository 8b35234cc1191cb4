/*
 * Backs the title bar's back button. Executing the command sends a button-click telemetry event
 * and then asks the navigation service to go back. Visibility follows the NavigateBack flag in the
 * title bar's current actions.
 */
using System;
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Prism.Commands;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Core.Ui.Telemetry;

namespace Dalrotia.Spotlight.Core.Ui.TitleBar.BackButton
{
    internal sealed class BackButtonViewModel : DisposableViewModel, IBackButtonViewModel
    {
        private bool _isVisible;

        public BackButtonViewModel(INavigationService navigationService, ITitleBarModel titleBarModel, ITelemetry telemetry)
        {
            Command = new DelegateCommand(() =>
            {
                telemetry.CreateEvent(EnumValues.GetDescription(TelemetryEvent.ButtonClick))
                    .WithProperty(TelemetryProperties.ButtonClick("window_navigate_back"))
                    .Send();
                navigationService.NavigateBack();
            });

            // Each actions value re-evaluates visibility, and SetProperty notifies the view only
            // when the value actually changes.
            AddAnchor(
                titleBarModel.ActionsProperty.Subscribe(a => IsVisible = a.HasFlag(TitleBarActions.NavigateBack)));
        }

        public ICommand Command { get; }

        public bool IsVisible
        {
            get => _isVisible;
            private set => SetProperty(ref _isVisible, value);
        }
    }
}
