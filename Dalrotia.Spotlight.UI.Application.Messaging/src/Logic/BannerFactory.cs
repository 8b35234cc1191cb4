/*
 * Builds the banner view model for a piece of built-in content. The container supplies the RTP
 * banner context, the telemetry client and the notification model, and Create hands all three to a
 * BlockEvenMoreThreats banner only when that banner kind is requested.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Experiments;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Banner;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
	[ExportEx(typeof(IBannerFactory))]
	internal class BannerFactory : IBannerFactory
	{
		private readonly IRtpBannerContext _rtpBannerContext;
		private readonly ITelemetryServiceClient _telemetryService;
		private readonly INotificationModel _notificationModel;

		public BannerFactory(
			IRtpBannerContext rtpBannerContext,
			ITelemetryServiceClient telemetryService,
			INotificationModel notificationModel)
		{
			_rtpBannerContext = rtpBannerContext;
			_telemetryService = telemetryService;
			_notificationModel = notificationModel;
		}

		public Maybe<IBannerViewModel> Create(BannerContent bannerContent, IBuiltinContentViewModel contentViewModel)
		{
			// Any other banner kind, or an inactive context, yields None, so callers must treat an
			// empty Maybe as no banner at all.
			if (bannerContent != BannerContent.BlockEvenMoreThreats || !_rtpBannerContext.IsActive)
			{
				return Maybe<IBannerViewModel>.None;
			}

			return new BlockEvenMoreThreatsBannerViewModel(
				contentViewModel,
				_notificationModel,
				_telemetryService,
				_rtpBannerContext);
		}
	}
}
