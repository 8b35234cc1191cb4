/*
 * A main menu entry that shows a "get Prime" or "get Pro" button and changes its look and click
 * target at run time. Update copies visibility, style, text id, target and icon from a button-info
 * object. MainMenuViewModel calls it whenever status or licence data changes. UpdateIcon only
 * tells bindings to read the icon again and changes nothing. Each target builds its own command on
 * first use.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using System.Windows;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu
{
    public class MainMenuItemGetPrimeOrPro : MainMenuItemAction
    {
        private readonly MenuItemDefinition _definition;
        private readonly IAppCommandsDispatcher _commandDispatcher;
        private readonly ITaskRunner _taskRunner;
        /// <summary>
        /// Each target has its own command field, passed by ref to GetOrCreate so the helper can
        /// store the command there rather than build a new one on every Update.
        /// </summary>
        private InvokeOnceAsyncCommand _primeCommand;
        private InvokeOnceAsyncCommand _proCommand;

        public MainMenuItemGetPrimeOrPro(
            MenuItemDefinition definition,
            IImagePathProvider imagePathProvider,
            IAppCommandsDispatcher commandDispatcher,
            ITaskRunner taskRunner)
            : base(definition, imagePathProvider)
        {
            _definition = definition;
            _commandDispatcher = commandDispatcher;
            _taskRunner = taskRunner;
        }

        public void Update(IGetPrimeOrProButtonInfo primeOrProButton)
        {
            IsVisible = primeOrProButton.IsVisible;
            ShowButtonLessIntrusive = primeOrProButton.IsNonIntrusive;
            // This writes into the same definition object given to the base constructor, so the
            // new text id is seen by anything that reads TextId from that definition.
            _definition.TextId = primeOrProButton.LocId;
            UpdateActionCommand(primeOrProButton.Target);
            // An empty or null IconPath keeps the icon already shown rather than clearing it.
            if (!string.IsNullOrEmpty(primeOrProButton.IconPath))
            {
                // IconPath is used as a WPF resource key. Without an Application.Current the icon
                // becomes null, and WPF's FindResource throws if the key is not found.
                PrimeOrProIcon = Application.Current?.FindResource(primeOrProButton.IconPath);
            }
        }

        /// <summary>
        /// Raises a change for the current icon object without replacing it, so bindings read it
        /// again. MainMenuViewModel calls this when the ColorScheme setting changes.
        /// </summary>
        public void UpdateIcon()
        {
            RaisePropertyChanged(nameof(PrimeOrProIcon));
        }

        public bool IsVisible
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        public bool ShowButtonLessIntrusive
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        public object PrimeOrProIcon
        {
            get => GetProperty<object>();
            set => SetProperty(value);
        }

        private void UpdateActionCommand(GetPrimeOrProButtonTarget target)
        {
            switch (target)
            {
                case GetPrimeOrProButtonTarget.PrimePage:
                // The default label shares the PrimePage branch, so any target other than ProPage
                // opens the prime page.
                default:
                    ActionCommand = InvokeOnceAsyncCommand.GetOrCreate(ref _primeCommand, _taskRunner, () => _commandDispatcher.DispatchAsync("ShowPrimePageCommand"));
                    break;

                case GetPrimeOrProButtonTarget.ProPage:
                    ActionCommand = InvokeOnceAsyncCommand.GetOrCreate(ref _proCommand, _taskRunner, () => _commandDispatcher.DispatchAsync("ShowProPageCommand"));
                    break;
            }
        }
    }
}
