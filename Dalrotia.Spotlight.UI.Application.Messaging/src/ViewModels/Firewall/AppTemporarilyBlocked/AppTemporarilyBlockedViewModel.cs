/*
 * Runs a two-stage firewall notification about a temporarily blocked application. It starts on an
 * initial warning with allow, block and rule-details actions, and it intercepts closing. The first
 * close attempt swaps in a shorter confirmation screen, and a close from there blocks the app once
 * before closing. Each model action sets _actionTaken, which lets the next closing attempt
 * proceed. Subtitle and Icon switch along with the current content: the app's own icon goes with
 * the warning and the notification-type icon with the confirmation.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Icons;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Converters;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall.AppTemporarilyBlocked
{
    internal class AppTemporarilyBlockedViewModel : FirewallNotificationViewModelBase, IBuiltinContentViewModel, IClosingAware
    {
        private const int DefaultNotificationHeight = 350;
        private const int DismissNotificationHeight = 250;
        private readonly InitialWarning _initialWarning;
        private readonly CloseNotificationConfirmation _closeNotificationConfirmation;
        private readonly BlockedApplication _blockedApplication;
        private readonly IIconViewModel _appIcon;
        private readonly IIconViewModel _notificationTypeIcon;
        private IViewModel _currentContent;
        private string _subtitle;
        /// <summary>
        /// Set after a model action completes; once true, OnClosing stops intercepting.
        /// </summary>
        private bool _actionTaken;
        private IIconViewModel _icon;

        public AppTemporarilyBlockedViewModel(
            BlockedApplication blockedApp,
            IWindowPositioner windowPositioner,
            INotificationModel model, 
            ITelemetryServiceClient telemetry,
            IIconExtractor iconExtractor,
            ITranslator translator) : base(windowPositioner, model, telemetry, translator, DefaultNotificationHeight, 440)
        {
            _blockedApplication = blockedApp;
            CloseCommand = new DelegateCommand(RequestClose);
            // Created before the app icon because it serves as the fallback when no icon can be
            // extracted from the application's path.
            _notificationTypeIcon = new NotificationTypeIcon(NotificationType);
            _appIcon = iconExtractor
                .GetIcon(blockedApp.Path)
                .Select(BytesToImageSourceConverter.Convert)
                .MatchOrDefault(imageSource => new ApplicationIcon(imageSource), _notificationTypeIcon);
            // Each action is wrapped in a command and handed to the child view model, which only
            // exposes it for binding.
            _initialWarning = new InitialWarning(
                blockedApp,
                new AsyncCommand(Allow),
                new AsyncCommand(Block),
                new AsyncCommand(ShowAppRuleDetails),
                translator);
            _closeNotificationConfirmation = new CloseNotificationConfirmation(blockedApp, new AsyncCommand(ShowAddAppRuleDialog), translator);
            // Runs last because it reads the subtitle of the warning built above.
            ShowInitialWarning();
        }

        #region Bindings

        public string Subtitle
        {
            get => _subtitle;
            set => SetProperty(ref _subtitle, value);
        }

        public IViewModel CurrentContent
        {
            get => _currentContent;
            set => SetProperty(ref _currentContent, value);
        }

        public NotificationType NotificationType => NotificationType.Warning;

        public IIconViewModel Icon
        {
            get => _icon;
            private set => SetProperty(ref _icon, value);
        }

        public ICommand CloseCommand { get; }

        #endregion

        public CloseInterceptionResult OnClosing()
        {
            if (_actionTaken)
            {
                return CloseInterceptionResult.Continue;
            }

            // First close attempt from the warning: show the confirmation and keep the window
            // open.
            if (CurrentContent is InitialWarning)
            {
                ShowCloseNotificationConfirmation();
                return CloseInterceptionResult.Cancel;
            }

            // Closing from the confirmation blocks once and then closes; ContinueWith calls
            // RequestClose whether or not the block call succeeded. The close is cancelled now,
            // and if the block succeeded, _actionTaken is true for the next OnClosing.
            BlockOnce().ContinueWith(_ => RequestClose());
            return CloseInterceptionResult.Cancel;
        }

        public void ShowInitialWarning()
        {
            CurrentContent = _initialWarning;
            Subtitle = _initialWarning.Subtitle;
            Icon = _appIcon;
        }

        public void ShowCloseNotificationConfirmation()
        {
            // Shrinks the height from 350 to 250 and reapplies the unchanged width so the window
            // fits the shorter confirmation.
            Height = DismissNotificationHeight;
            SetWindowPositionAndSize(new Size 
            { 
                Height = Height, 
                Width = Width
            });

            CurrentContent = _closeNotificationConfirmation;
            Subtitle = _closeNotificationConfirmation.Subtitle;
            Icon = _notificationTypeIcon;
        }

        private async Task Allow()
        {
            await Model.AllowAppAsync(Message, _blockedApplication);
            _actionTaken = true;
            RequestClose();
        }

        private async Task Block()
        {
            await Model.BlockAppAsync(Message, _blockedApplication);
            _actionTaken = true;
            RequestClose();
        }

        private async Task BlockOnce()
        {
            // Does not close by itself; callers decide when to request close.
            await Model.BlockAppOnceAsync(Message, _blockedApplication);
            _actionTaken = true;
        }

        private async Task ShowAppRuleDetails()
        {
            // Details are shown first, then the app is blocked once, then the notification closes.
            await Model.ShowFirewallRuleDetailsAsync(Message, _blockedApplication);
            await BlockOnce();
            RequestClose();
        }

        private async Task ShowAddAppRuleDialog()
        {
            await Model.ShowFirewallAddRuleDialogAsync(Message, _blockedApplication);
            await BlockOnce();
            RequestClose();
        }
    }
}
