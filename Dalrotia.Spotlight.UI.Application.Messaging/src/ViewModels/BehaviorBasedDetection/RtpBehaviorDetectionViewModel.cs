/*
 * Drives a behavior-based detection notification that moves from an initial warning to a
 * confirmation step. The constructor wires the events of the two content objects. Choosing allow
 * on the warning switches CurrentContent to the confirmation, choosing allow on the confirmation
 * tells the model to allow the item, and closing either of them requests that the window close.
 * The window grows when details are expanded or when a banner is created, and it shrinks back when
 * the flow leaves an expanded warning. _actionHandled records whether the model has already been
 * told the outcome, so that closing without allowing reports a close to the model instead.
 */
using System.Windows;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;
using Serilog;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.BehaviorBasedDetection
{
    internal class RtpBehaviorDetectionViewModel : BuiltinContentViewModel, IBuiltinContentViewModel
    {
        /// <summary>
        /// Heights added to the window: 180 while the warning's details are expanded and 92 when a
        /// banner is shown. Both can apply together, because the banner height is added in the
        /// constructor and the details height is added later.
        /// </summary>
        private const int AdditionalHeightForDetails = 180;
        private const int AdditionalHeightForBanner = 92;

        private readonly BehaviorBasedDetectionItem _item;
        private readonly InitialWarning _initialWarning;
        private readonly Confirmation _confirmation;
        private IInternalContent _currentContent;

        private bool _actionHandled;

        private readonly ILogger _logger = LoggerFactory.GetLogger<RtpBehaviorDetectionViewModel>(Component.NotificationSystem);

        public RtpBehaviorDetectionViewModel(BehaviorBasedDetectionItem item, IWindowPositioner windowPositioner, INotificationModel model, ITranslationManager translation, IBannerFactory bannerFactory)
            : base(windowPositioner, model, 292, 480)
        {
            _logger.Information("Displaying RTP behavior based detection notification: {@Item}", item);
            _item = item;
            _initialWarning = new InitialWarning(item, translation);
            _initialWarning.WasAllowed += ShowConfirmation;
            _initialWarning.WasClosed += RequestClose;
            _initialWarning.DetailsExpanded += OnDetailsExpanded;
            _confirmation = new Confirmation(translation);
            _confirmation.WasAllowed += OnAllowed;
            _confirmation.WasClosed += RequestClose;
            CurrentContent = _initialWarning;
            CloseCommand = new DelegateCommand(RequestClose);

            // The banner is optional. When the factory yields nothing, Banner stays null and the
            // window keeps its size.
            bannerFactory
                .Create(BannerContent.BlockEvenMoreThreats, this)
                .MatchSome(banner =>
                {
                    Banner = banner;
                    SetWindowPositionAndSize(new Size {Height = Height + AdditionalHeightForBanner, Width = Width});
                });
        }

        public IInternalContent CurrentContent
        {
            get => _currentContent;
            // Title and Subtitle are computed from CurrentContent, so their change notifications
            // are raised in the SetProperty callback each time the content changes.
            set => SetProperty(ref _currentContent, value, () =>
            {
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(Subtitle));
            });
        }
        public string Title => CurrentContent?.Title;
        public string Subtitle => CurrentContent?.Subtitle;
        public NotificationType NotificationType => NotificationType.Error;
        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);
        public ICommand CloseCommand { get; }
        public IBannerViewModel Banner { get; private set; }

        public override void OnClosed()
        {
            if (!_actionHandled)
            {
                // The close is reported only if the allow path has not finished. The continuation
                // then sets the flag and requests close again, so a later OnClosed does not send
                // the close a second time.
                Model.BehaviorDetectionCloseNotificationAsync(Message, _item.Id)
                    .ContinueWith(_ =>
                    {
                        _actionHandled = true;
                        RequestClose();
                    });
            }
            base.OnClosed();
        }

        private void OnDetailsExpanded()
        {
            SetWindowPositionAndSize(new Size {Height = Height + AdditionalHeightForDetails, Width = Width});
        }

        private void ShowConfirmation()
        {
            // The expanded details height is removed first, so the confirmation is shown at the
            // unexpanded height.
            if (_initialWarning.ShowDetails)
            {
                SetWindowPositionAndSize(new Size {Height = Height - AdditionalHeightForDetails, Width = Width});
            }

            CurrentContent = _confirmation;
        }

        private void OnAllowed()
        {
            // The model call is started without being awaited, and _actionHandled is set only
            // after it finishes. A close that arrives before then still reports a close to the
            // model.
            Model.BehaviorDetectionAllowAsync(Message, _item.Id)
                .ContinueWith(_ =>
                {
                    _actionHandled = true;
                    RequestClose();
                });
        }
    }
}
