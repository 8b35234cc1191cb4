/*
 * Banner shown inside a built-in notification that offers a subscription upsell. Its single
 * command runs OpenUpsell asynchronously. OpenUpsell asks the notification model to show the
 * upsell for the hosting content's message, using the query parameters the banner context gives
 * for the notification-message source. It then closes the hosting notification if its close
 * command allows this, and finally records a button click in telemetry.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Experiments;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Banner
{
    internal class BlockEvenMoreThreatsBannerViewModel : ViewModel, IBannerViewModel
    {
        private readonly IBuiltinContentViewModel _contentViewModel;
        private readonly INotificationModel _notificationModel;
        private readonly ITelemetryServiceClient _telemetryService;
        private readonly IRtpBannerContext _rtpBannerContext;

        public BlockEvenMoreThreatsBannerViewModel(
            IBuiltinContentViewModel contentViewModel,
            INotificationModel notificationModel,
            ITelemetryServiceClient telemetryService,
            IRtpBannerContext rtpBannerContext)
        {
            _contentViewModel = contentViewModel;
            _notificationModel = notificationModel;
            _telemetryService = telemetryService;
            _rtpBannerContext = rtpBannerContext;

            UpsellCommand = new AsyncCommand(OpenUpsell);
        }

        public ICommand UpsellCommand { get; }

        private async Task OpenUpsell()
        {
            // The upsell call is awaited before anything else, so the hosting notification stays
            // open until it completes. If that call throws, the close and the telemetry below are
            // skipped.
            await _notificationModel.ShowRtpUpsellAsync(_contentViewModel.Message, _rtpBannerContext.GetQueryParams(RtpBannerSource.NotificationMessage));
            if (_contentViewModel.CloseCommand.CanExecute(null))
            {
                _contentViewModel.CloseCommand.Execute(null);
            }

            // The click is recorded after the close, so it is counted only once the upsell call
            // has completed.
            _telemetryService.ButtonClick(new TelemetryButtonClickArgs {ButtonName = "RtpMessageBannerSubscribe"});
        }
    }
}
