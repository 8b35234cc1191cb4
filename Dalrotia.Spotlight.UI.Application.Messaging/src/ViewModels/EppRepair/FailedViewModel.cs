/*
 * Drives the window shown when a repair has failed: it translates a title and description with the
 * company name in them and offers three actions. Minimize changes two bindable window properties,
 * and close goes through the base class's RequestClose. Contacting support hands the notification
 * message and the current UI language to the model without closing the window.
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
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.EppRepair
{
    internal class FailedViewModel : BuiltinContentViewModel
    {
        private readonly ITranslationManager _translationManager;
        private bool _showInTaskbar;
        private WindowState _windowState;

        /// <summary>
        /// The window size passed to the base: 292 and a width of 440.
        /// </summary>
        public FailedViewModel(IWindowPositioner windowPositioner, INotificationModel model, ITranslationManager translationManager) : base(windowPositioner, model, 292, 440)
        {
            _translationManager = translationManager;
            MinimizeCommand = new DelegateCommand(Minimize);
            ContactSupportCommand = new AsyncCommand(ContactSupport);
            CloseCommand = new DelegateCommand(RequestClose);
        }

        public string Title => _translationManager.TranslateFormat("EppRepairFailureNotification_Title", ProductDefinitions.CompanyName);
        public ICommand CloseCommand { get; }
        public ICommand MinimizeCommand { get; }
        public ICommand ContactSupportCommand { get; }

        public string RepairFailedDescription =>  _translationManager.TranslateFormat("EppRepairFailureNotification_Description", ProductDefinitions.CompanyName);

        public bool ShowInTaskbar
        {
            get => _showInTaskbar;
            set => SetProperty(ref _showInTaskbar, value);
        }

        public WindowState WindowState
        {
            get => _windowState;
            set => SetProperty(ref _windowState, value);
        }

        private void Minimize()
        {
            // Both values are set together so the minimized window stays reachable from the
            // taskbar; each setter notifies the view only on change.
            WindowState = WindowState.Minimized;
            ShowInTaskbar = true;
        }

        private async Task ContactSupport()
        {
            // Awaited so the request completes before the method returns; the window is not closed
            // afterwards.
            await Model.EppRepairContactSupportAsync(Message, _translationManager.CurrentLanguage);
        }
    }
}
