/*
 * Shows a title bar settings button whose visibility follows the title bar actions and whose
 * command dispatches "ShowSettingsCommand" through the app command dispatcher. The constructor
 * subscribes to the actions property and anchors the subscription so it is released with the view
 * model. The command itself is built on first access from the stored dispatcher and task runner.
 */
using System;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.Core.Ui.TitleBar.SettingsButton;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.TitleBar
{
    [ExportEx(typeof(ISettingsButtonViewModel))]
    public class SettingsButtonViewModel : DisposableViewModel, ISettingsButtonViewModel
    {
        private readonly IAppCommandsDispatcher _appCommands;
        /// <summary>
        /// Kept so the lazily built command can still be created after construction.
        /// </summary>
        private readonly ITaskRunner _taskRunner;
        private bool _isVisible;

        public SettingsButtonViewModel(IAppCommandsDispatcher appCommands, ITaskRunner taskRunner, ITitleBarModel titleBarModel)
        {
            _taskRunner = taskRunner;
            _appCommands = appCommands;
            // Visible only when both Shield and Settings flags are present in the title bar
            // actions.
            AddAnchor(titleBarModel.ActionsProperty.Subscribe(a => IsVisible = a.HasFlag(TitleBarActions.Shield | TitleBarActions.Settings)));
        }

        /// <summary>
        /// Stays null until Command is first read; GetOrCreate fills it through the ref.
        /// </summary>
        private InvokeOnceAsyncCommand _settingsCommand;
        public ICommand Command
        {
            get
            {
                // The command is created on first read and reused afterwards, so bindings share
                // one instance.
                return InvokeOnceAsyncCommand.GetOrCreate(
                    ref _settingsCommand,
                    _taskRunner,
                    () => _appCommands.DispatchAsync("ShowSettingsCommand"));
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            // Private, so within this class only the title bar subscription changes visibility.
            private set => SetProperty(ref _isVisible, value);
        }
    }
}
