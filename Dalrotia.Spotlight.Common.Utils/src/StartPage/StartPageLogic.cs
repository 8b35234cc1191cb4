/*
 * Picks at most one start page for the user by asking every injected variant which page it would
 * offer and then choosing among the offers. A failing general status or an active VPN experiment
 * suppresses all start pages. A non-empty "TestStartPage" setting overrides the variants entirely.
 * Separately, it reports whether the welcome page was shown recently, using the same
 * "WelcomePageLastShown" timestamp that the reminder variant reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Experiments;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using Dalrotia.Spotlight.Core.Enums;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils.StartPage
{
    [ExportEx(typeof(IStartPageLogic))]
    public class StartPageLogic : IStartPageLogic
    {
        private readonly List<IStartPageVariantLogic> _variants;
        private readonly IStatusServiceBase _statusService;
        private readonly IVpnExperimentStatus _vpnExperimentStatus;
        private readonly IClock _clock;
        private readonly ILogger _logger = LoggerFactory.GetLogger<StartPageLogic>();

        public StartPageLogic(IEnumerable<IStartPageVariantLogic> variants, IStatusServiceBase statusService,
            IVpnExperimentStatus vpnExperimentStatus, IClock clock)
        {
            _statusService = statusService;
            _vpnExperimentStatus = vpnExperimentStatus;
            _clock = clock;
            // The variants are materialized once, so each call walks the same fixed list.
            _variants = variants.ToList();
        }

        public Maybe<StartPageType> GetStartPageType(ISettings userSettings)
        {
            if (!IsGeneralStatusOk() || _vpnExperimentStatus.IsActive())
            {
                return Maybe.None;
            }

            string testStartPage = userSettings.Read(SettingsSections.None, "TestStartPage", string.Empty);
            if (!string.IsNullOrEmpty(testStartPage))
            {
                // The parsed setting is returned as it is, without consulting any variant.
                return EnumValues.TryParse<StartPageType>(testStartPage);
            }

            // Each variant offers at most one page. Empty results are dropped and the rest are
            // sorted by enum value, so the choice below does not depend on injection order.
            List<StartPageType> availablePages = _variants
                .Select(variant => variant.GetStartPageType(userSettings))
                .GetItemsWithValue()
                .OrderBy((page) => page)
                .ToList();

            _logger.Debug("Start pages: {StartPages}", string.Join(",", availablePages));

            if (availablePages.Count <= 1)
            {
                return availablePages.FirstOrNone();
            }

            // With two or more offers, the generic welcome page yields to any other page. For
            // example, offers of WelcomePage and WelcomePageReminder give the reminder. Otherwise
            // the lowest-valued remaining page wins.
            return availablePages.Where(page => page != StartPageType.WelcomePage).FirstOrNone();
        }

        public bool WasStartPageShownWithinTimeFrame(System.TimeSpan timeFrame, ISettings userSettings)
        {
            DateTime? lastShownTime = userSettings.Read<DateTime?>(SettingsSections.Behavior, "WelcomePageLastShown");
            // True only when a timestamp exists and falls after now minus the frame. For example,
            // with a 24 h frame and a last showing 10 h ago, now-24h < now-10h, so the result is
            // true.
            return lastShownTime != null && _clock.Now - timeFrame < (DateTime) lastShownTime;
        }

        private bool IsGeneralStatusOk()
        {
            StatusResponse status = _statusService.GetStatus();
            // A null status counts as not OK.
            return status != null && status.StatusType == StatusType.Ok;
        }
    }
}
