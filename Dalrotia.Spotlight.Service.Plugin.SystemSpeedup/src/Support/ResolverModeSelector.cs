/*
 * Chooses a ResolverMode from license features, the main license and the LastResolve setting. A
 * full-support feature short-circuits to Full. Otherwise the license picks the Pro or Free family,
 * and an optional once-a-day limit decides between the active mode and its None variant.
 */
using System;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    public abstract class ResolverModeSelector : IResolverModeSelector
    {
        protected ILogger Logger { get; }
        protected ILicenseProvider LicenseService { get; }
        private readonly IGlobalSettings _settings;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly bool _partialOnceADay;

        protected ResolverModeSelector(IGlobalSettings settings,
                                       bool partialOnceADay,
                                       ILicenseProvider licenseService,
                                       Component loggerComponent,
                                       ILicenseFeatureProvider licenseFeatureProvider)
        {
            _settings = settings;
            _partialOnceADay = partialOnceADay;
            LicenseService = licenseService;
            _licenseFeatureProvider = licenseFeatureProvider;
            Logger = LoggerFactory.GetLogger<ResolverModeSelector>(loggerComponent);
        }

        public virtual ResolverMode Mode
        {
            get
            {
                // Full is checked first and is logged on every read of Mode.
                if (_licenseFeatureProvider.HasFeature(LicenseFeature.OptimizerFullSupport))
                {
                    Logger.Information("Optimizer full support enabled");
                    return ResolverMode.Full;
                }

                var mainLic = LicenseService.GetMainLicense();
                var lastResolve = _settings.Read(SettingsSections.UserRecommendations, "LastResolve", DateTime.MinValue);
                // With the daily limit off, timeout is always true. Otherwise, a LastResolve 30
                // hours ago gives true and one 5 hours ago gives false. A setting that was never
                // written reads as DateTime.MinValue and so counts as expired.
                var timeout = _partialOnceADay ? (DateTime.Now - lastResolve) > TimeSpan.FromDays(1) : true;
                // A pro license that is also ad-free is treated like a free one here.
                var isPro = mainLic.IsPro() && !mainLic.IsAdFree();

                if (timeout)
                {
                    return isPro ? ResolverMode.Pro : ResolverMode.Free;
                }

                return isPro ? ResolverMode.ProNone : ResolverMode.FreeNone;
            }
        }
    }       
}
