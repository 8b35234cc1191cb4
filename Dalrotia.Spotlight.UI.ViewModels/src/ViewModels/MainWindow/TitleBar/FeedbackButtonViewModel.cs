/*
 * Backs the title bar's feedback button: its command dispatches the feedback app command with the
 * General source, and its visibility follows the HelpMenu flag of the title bar actions.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.Core.Ui.TitleBar.FeedbackButton;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.ViewModels.Models.Feedback;
using DryIocAttributes;
using Prism.Commands;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.TitleBar
{
    [ExportEx(typeof(IFeedbackButtonViewModel))]
    public class FeedbackButtonViewModel : DisposableViewModel, IFeedbackButtonViewModel
    {
        private bool _isVisible;

        public FeedbackButtonViewModel(IFeedbackFlow flow, ITitleBarModel titleBarModel, IAppCommandsDispatcher appCommands)
        {
            // CanExecute reads the flow's current CanStart value, so each change of that
            // observable re-raises CanExecuteChanged to make the button query it again.
            var command = new DelegateCommand(
                () => appCommands.DispatchAsync("ShowFeedbackCommand",
                    FeedbackSource.General.ToString()),
                () => flow.CanStart.Value);

            AddAnchor(flow.CanStart.Subscribe((flowCanStart) => { command.RaiseCanExecuteChanged(); }));

            Command = command;

            // IsVisible has a private setter and changes only through this subscription.
            AddAnchor(titleBarModel.ActionsProperty.Subscribe((TitleBarActions a) => { IsVisible = a.HasFlag(TitleBarActions.HelpMenu); }));
        }

        public ICommand Command { get; }

        public bool IsVisible
        {
            get { return _isVisible; }
            private set { SetProperty(ref _isVisible, value); }
        }
    }
}
