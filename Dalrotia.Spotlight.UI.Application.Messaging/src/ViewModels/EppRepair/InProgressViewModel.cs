/*
 * Shows repair progress in a fixed-size window that can only be minimized or closed. Minimize
 * works as in the failed-repair view: it minimizes the window and shows it in the taskbar. Through
 * the IOnlyCtaClosable members it reports that the close action was never used, and it leaves
 * IsCloseForced for callers to set.
 */
using System.Windows;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.EppRepair
{
    internal class InProgressViewModel : BuiltinContentViewModel, IOnlyCtaClosable
    {
        private readonly ITranslationManager _translation;
        private WindowState _windowState;
        private bool _showInTaskbar;

        public InProgressViewModel(
            IWindowPositioner windowPositioner, 
            INotificationModel model, 
            ITranslationManager translationManager) : base(windowPositioner, model, 292, width: 440)
        {
            _translation = translationManager;
            CloseCommand = new DelegateCommand(RequestClose);
            MinimizeCommand = new DelegateCommand(Minimize);
        }

        public string Title => _translation.TranslateFormat("EppRepairProgressNotification_Title", ProductDefinitions.CompanyName);
        public ICommand CloseCommand { get; }
        public ICommand MinimizeCommand { get; }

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

        private void Minimize()
        {
            // Setting both properties together keeps the minimized window available from the
            // taskbar.
            WindowState = WindowState.Minimized;
            ShowInTaskbar = true;
        }

        /// <summary>
        /// Always false: no member here records use of the close command.
        /// </summary>
        public bool CloseCtaUsed => false;
        /// <summary>
        /// Plain settable flag; nothing in this class reads it.
        /// </summary>
        public bool IsCloseForced { get; set; }
    }
}
