/*
 * Serves license queries and commands to clients, and checks whether a purchase ends in a pro
 * license. License reads go straight to the provider. Refresh and StartVerification turn
 * exceptions into a failed response, and StartVerification runs on a pool thread, so it returns
 * before verification ends. TrackPurchase stores a deadline 30 minutes ahead in settings and
 * starts a one-shot timer; when the timer fires, CheckForProLicense deletes that entry and reports
 * whether the main license is pro. StartAsync starts the timer again from the stored deadline, so
 * the check still runs after the service restarts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Telemetry.Mixpanel;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Caching;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Services.Licensing;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(ILicenseServiceHost))]
    [ExportEx(typeof(ILicenseServiceBase))]
    [ExportEx(typeof(IManagedService))]
    public class HostLicenseService : HostBaseService, ILicenseServiceHost, IManagedService
    {
        protected override Type ClientServiceType => typeof(ILicenseServiceClient);

        public event EventHandler<EventArgs> LicenseChanged;

        private readonly ILogger _logger = LoggerFactory.GetLogger<HostLicenseService>(Component.ServiceHost);
        private readonly ILicenseProvider _licenseProvider;
        private readonly ILicenseRefresher _licenseRefresher;
        private readonly ILicenseVerifier _licenseVerifier;
        private readonly ITaskRunner _taskRunner;
        private readonly IGlobalSettings _settings;
        private readonly IOneShotTimer _purchaseTrackingTimer;
        private readonly IClock _clock;
        private readonly IMixpanelEventTracker _tracker;
        private readonly ICacheInvalidator _cacheInvalidator;

        public HostLicenseService(IHostCommunicationService communicationService, 
            ILicenseProvider licenseProvider, 
            ILicenseRefresher licenseRefresher,
            ILicenseVerifier licenseVerifier,
            ITaskRunner taskRunner,
            IGlobalSettings settings,
            IClock clock, IOneShotTimer timer, 
            IMixpanelEventTracker tracker,
            ICacheInvalidator cacheInvalidator) : base(communicationService)
        {
            _licenseRefresher = licenseRefresher;
            _licenseVerifier = licenseVerifier;
            _taskRunner = taskRunner;
            _licenseProvider = licenseProvider;
            // Provider license changes are sent to clients as a "LicenseChanged" event through the
            // base class. The public LicenseChanged event on this class is not raised here.
            _licenseProvider.LicenseChanged += (sender, args) => SendEventWithArgs("LicenseChanged", EventArgs.Empty);

            _settings = settings;
            _purchaseTrackingTimer = timer;

            _clock = clock;
            _tracker = tracker;
            _cacheInvalidator = cacheInvalidator;

            // The timer's only effect is to run the final purchase check when it elapses.
            _purchaseTrackingTimer.Elapsed += (s, e) => CheckForProLicense();
        }

        public LicenseResponse GetMainLicense()
        {
            return new LicenseResponse
            {
                Response = Common.Interface.Response.EResponse.RESPONSE_SUCCESS,
                License = _licenseProvider.GetMainLicense()
            };
        }

        public LicenseResponse GetLicense(LicenseServiceGetLicenseArgs args)
        {
            return new LicenseResponse
            {
                Response = Common.Interface.Response.EResponse.RESPONSE_SUCCESS,
                License = _licenseProvider.GetLicense(args.Product)
            };
        }

        public DefaultResponse Refresh()
        {
            try
            {
                _licenseRefresher.Refresh();
                return new DefaultResponse {Response = Common.Interface.Response.EResponse.RESPONSE_SUCCESS};
            }
            catch
            {
                return new DefaultResponse {Response = Common.Interface.Response.EResponse.RESPONSE_FAILED};
            }
        }

        public DefaultResponse StartVerification(VerifyLicenseArgs args)
        {
            try
            {
                // The try covers only what RunOnThreadPoolThread throws while the work is being
                // scheduled. A failure inside StartVerification on the pool thread does not change
                // the response, which is already success.
                _taskRunner.RunOnThreadPoolThread(() => _licenseVerifier.StartVerification(args.CustomLoginToken));

                return new DefaultResponse {Response = Common.Interface.Response.EResponse.RESPONSE_SUCCESS};
            }
            catch
            {
                return new DefaultResponse { Response = Common.Interface.Response.EResponse.RESPONSE_FAILED };
            }
        }

        public DefaultResponse TrackPurchase()
        {
            _tracker.TrackEventAsync(
                "Spotlight License Change", new Dictionary<string, object> {{"section", "purchase_done"}});

            // The deadline is stored as an absolute time so StartAsync can work out how much time
            // is left after a restart.
            var elapseTimestamp = _clock.Now.AddMinutes(30);

            _settings.Write(SettingsSections.Misc, "TrackPurchase", elapseTimestamp);
            _purchaseTrackingTimer.Start(TimeSpan.FromMinutes(30));

            // If the license is already pro, the cache is left as it is. The timer still runs and
            // reports the final outcome later.
            if (HasProLicense())
            {
                return DefaultResponse.Ok;
            }

            _logger.Warning("User is still not pro after purchase - force clear cache");
            _tracker.TrackEventAsync(
                "Spotlight License Change", new Dictionary<string, object> {{"section", "no_paid_license_after_purchase_before_refresh"}});

            // Both cache keys are cleared before Refresh, so the refresh does not reuse entries
            // stored under these keys.
            _cacheInvalidator.Invalidate(new CacheKey("/v2/app-instances"));
            _cacheInvalidator.Invalidate(new CacheKey("/v2/licenses"));

            _licenseRefresher.Refresh();

            // Ok is returned whether or not the refresh produced a pro license; the timer check
            // reports the real outcome.
            return DefaultResponse.Ok;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            return _taskRunner.RunOnThreadPoolThread(() =>
            {
                try
                {
                    // The fallback `new DateTime()` has zero ticks. A missing entry, such as one
                    // already deleted by CheckForProLicense, therefore ends startup at the next
                    // check without starting the timer.
                    var timestamp = _settings.Read(SettingsSections.Misc, "TrackPurchase", new DateTime());
                    if (timestamp.Ticks <= 0)
                    {
                        return;
                    }

                    // A deadline that has passed, or is less than 5 minutes away, is moved to 5
                    // minutes from now and stored again. For example, after a restart 40 minutes
                    // after purchase, a deadline 10 minutes in the past becomes now plus 5
                    // minutes.
                    var minimumTimestamp = _clock.Now.AddMinutes(5);
                    if (timestamp < minimumTimestamp)
                    {
                        timestamp = minimumTimestamp;
                        _settings.Write(SettingsSections.Misc, "TrackPurchase", timestamp);
                    }

                    // The timer takes the remaining time rather than the deadline. After the clamp
                    // this is about 5 minutes or more, less the time between the two clock reads.
                    _purchaseTrackingTimer.Start(timestamp - _clock.Now);
                }
                catch (Exception ex)
                {
                    // A startup error is logged and swallowed, so the returned task completes
                    // normally and the timer is not started.
                    _logger.Error(ex, "HostLicenseService purchase tracking startup procedure failed");
                }
            }, cancellationToken);
        }

        private void CheckForProLicense()
        {
            // Deleting the stored deadline means a later StartAsync finds no entry and does not
            // start the check again.
            _purchaseTrackingTimer.Stop();
            _settings.Delete(SettingsSections.Misc, "TrackPurchase");

            _tracker.TrackEventAsync(
                "Spotlight License Change", new Dictionary<string, object> {{"section", HasProLicense() ? "paid_license_after_purchase_received" : "no_paid_license_after_purchase"}});
        }

        private bool HasProLicense()
        {
            // The main license is read fresh on every call rather than cached here.
            return _licenseProvider.GetMainLicense().IsPro();
        }
    }
}
