/*
 * Backs a notification asking for a restart. It can be minimised to the taskbar, but it creates no
 * close command of its own. WindowState and ShowInTaskbar are bindable properties written only by
 * Minimize. Restart sets the close flag, awaits the model's restart call for this message, then
 * requests closing. CloseCtaUsed exposes that flag through IOnlyCtaClosable.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Converters;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.EppRepair
{
    /// <summary>
    /// This asks for a restart. CloseCtaUsed becomes true only once the restart action has started.
    /// </summary>
    internal class RebootRequiredViewModel : BuiltinContentViewModel, IOnlyCtaClosable
    {
        private readonly ITranslationManager _translationManager;
        private WindowState _windowState;
        private bool _showInTaskbar;
        /// <summary>
        /// Starts false and is written only in Restart. Nothing resets it, so after one restart
        /// attempt every later close counts as coming from the call to action.
        /// </summary>
        private bool _closeCtaUsed;

        public RebootRequiredViewModel(IWindowPositioner windowPositioner, INotificationModel model, ITranslationManager translationManager) : base(windowPositioner, model, 292, width: 440)
        {
            _translationManager = translationManager;
            // Only minimise and restart commands are built here. Leaving the window otherwise
            // depends on IsCloseForced, which is set from outside.
            MinimizeCommand = new DelegateCommand(Minimize);
            RestartCommand = new AsyncCommand(Restart);
        }

        public string Title => _translationManager.TranslateFormat("EppRepairRebootRequiredNotification_Title", ProductDefinitions.CompanyName);

        public WindowState WindowState
        {
            get => _windowState;
            set => SetProperty(ref _windowState, value);
        }

        public bool ShowInTaskbar
        {
            get => _showInTaskbar;
            set => SetProperty(ref _showInTaskbar, value);
        }
        public ICommand MinimizeCommand { get; }
        public ICommand RestartCommand { get; }
        
        /// <summary>
        /// Translated again on every read, with the company name as the format argument.
        /// </summary>
        public string RebootRequiredDescription => _translationManager.TranslateFormat("EppRepairRebootRequiredNotification_Description", ProductDefinitions.CompanyName);

        public bool CloseCtaUsed => _closeCtaUsed;
        public bool IsCloseForced { get; set; }

        private void Minimize()
        {
            // ShowInTaskbar is turned on together with the minimise so the window keeps a taskbar
            // entry to restore it from.
            WindowState = WindowState.Minimized;
            ShowInTaskbar = true;
        }

        /// <summary>
        /// The flag is set before awaiting the restart so that the close requested afterwards, or
        /// any close during the await, is seen as coming from the call to action.
        /// </summary>
        private async Task Restart()
        {
            _closeCtaUsed = true;
            // If the restart call throws, RequestClose is skipped, but _closeCtaUsed has already
            // been set and stays true.
            await Model.RestartComputerAsync(Message);
            RequestClose();
        }

    }
}
