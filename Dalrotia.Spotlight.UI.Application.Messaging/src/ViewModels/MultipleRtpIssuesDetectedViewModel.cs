/*
 * Backs a security-warning notification that reports several real-time protection detections at
 * once. The title and description come from translated templates, and the subtitle inserts the
 * threat count passed to the constructor. The constructor wires the commands and asks the banner
 * factory for an optional banner, growing the window when one is supplied. Opening quarantine
 * awaits the model call and only then requests the window to close.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    internal class MultipleRtpIssuesDetectedViewModel : BuiltinContentViewModel, IBuiltinContentViewModel, IClosedAware
    {
        /// <summary>
        /// Extra height added to the current window Height when a banner is shown.
        /// </summary>
        private const int AdditionalHeightForBanner = 92;
        private readonly ITranslationManager _translationManager;
        private readonly string _threatsCount;


        public MultipleRtpIssuesDetectedViewModel(string threatsCount,
            IWindowPositioner windowPositioner,
            INotificationModel model,
            ITranslationManager translationManager,
            IBannerFactory bannerFactory)
            : base(windowPositioner, model, 292, 440)
        {
            _translationManager = translationManager;
            _threatsCount = threatsCount;

            OpenQuarantineCommand = new AsyncCommand(OpenQuarantine);
            CloseCommand = new DelegateCommand(RequestClose);

            // The resize runs only inside the match callback, so the window keeps its base size
            // when the factory yields no banner, and Banner then holds the match's default.
            Banner = bannerFactory.Create(BannerContent.BlockEvenMoreThreats, this).MatchOrDefault(banner =>
            {
                SetWindowPositionAndSize(new Size {Height = Height + AdditionalHeightForBanner, Width = Width});
                return banner;
            });
        }

        public string Title => $"{ProductDefinitions.CompanyName} - {_translationManager.Translate("NotificationTitleSecurityWarning")}";

        /// <summary>
        /// string.Format places the threat count into the template's placeholder, so the string
        /// passed to the constructor is shown as given, with no number formatting.
        /// </summary>
        public string Subtitle => string.Format(_translationManager.Translate("NotificationContentMultipleRtpDetectionsTitle"), _threatsCount);

        public NotificationType NotificationType => NotificationType.Virus;

        public IIconViewModel Icon => new NotificationTypeIcon(NotificationType);

        public string Description => string.Format(_translationManager.Translate("NotificationContentMultipleRtpDetectionsDesc"), ProductDefinitions.CompanyName);

        public Dalrotia.Spotlight.UI.Application.Messaging.Interfaces.IBannerViewModel Banner { get; }

        public ICommand OpenQuarantineCommand { get; }

        public ICommand CloseCommand { get; }
        
        private async Task OpenQuarantine()
        {
            // If the model call throws, RequestClose is never reached and the window stays open.
            await Model.OpenQuarantineAsync(Message);
            RequestClose();
        }
    }
}
