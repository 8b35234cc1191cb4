using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Caching.Implementation;
using Dalrotia.Spotlight.Common.Utils.Logging.Sensitive;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Licensing.Cache;
using Dalrotia.Spotlight.Service.Licensing.Tracking;
using Xunit;

namespace Spotlight.Tests.Licensing
{
    /// <summary>
    /// The licence state the service computes from the licence backend's answer.
    /// </summary>
    public class LicensingTests
    {
        private readonly TestClock _clock = new TestClock();

        [Fact]
        public async Task The_main_license_is_the_best_unexpired_one_of_the_backends_answer()
        {
            var free = Mapping("free-1", LicenseType.Free, "isec0", "antivirus");
            var expiredPrime = Mapping("prime-1", LicenseType.PRO, "aps20", "antivirus", "vpn");
            expiredPrime.License.ExpirationDate = _clock.UtcNow.AddDays(-1);
            var isec = Mapping("isec-1", LicenseType.PRO, "isec0", "antivirus", "firewall");
            isec.License.ExpirationDate = _clock.UtcNow.AddYears(1);
            var provider = Provider(() => new[] { free, expiredPrime, isec });

            Assert.Equal("isec-1", (await provider.GetMainLicenseAsync()).LicenseId);
            Assert.Equal("isec-1", (await provider.GetLicenseAsync(Product.Firewall)).LicenseId);
            Assert.True((await provider.GetLicenseAsync(Product.Vpn)).IsFallbackFree());
        }

        [Fact]
        public async Task Without_a_license_in_force_or_without_an_answer_the_main_license_is_the_unknown_fallback()
        {
            var flaggedExpired = Mapping("pro-1", LicenseType.PRO, "isec0", "antivirus");
            flaggedExpired.License.ExpirationDate = _clock.UtcNow.AddYears(1);
            flaggedExpired.License.Expired = true;

            var fromExpired = await Provider(() => new[] { flaggedExpired }).GetMainLicenseAsync();
            var fromRefusal = await Provider(() => throw new UnauthorizedAccessException("refused")).GetMainLicenseAsync();

            Assert.True(fromExpired.IsFallbackFree());
            Assert.Equal(LicenseType.UNKNOWN, fromExpired.Type);
            Assert.True(fromRefusal.IsFallbackFree());
        }

        [Fact]
        public void An_unknown_license_without_expiry_never_expires_a_dated_one_expires_by_the_clock()
        {
            var extractor = new LicensePropertyExtractor(_clock);

            Assert.False(extractor.IsExpired(new LicenseInformation { Type = LicenseType.UNKNOWN }));
            Assert.Equal(TimeSpan.Zero, extractor.GetTimeUntilExpiration(new LicenseInformation { Type = LicenseType.UNKNOWN }));
            Assert.True(extractor.IsExpired(new LicenseInformation { Type = LicenseType.Free }));
            Assert.False(extractor.IsExpired(new LicenseInformation { Type = LicenseType.PRO, ExpirationDate = _clock.UtcNow.AddHours(1) }));
            Assert.True(extractor.IsExpired(new LicenseInformation { Type = LicenseType.PRO, ExpirationDate = _clock.UtcNow.AddHours(-1) }));
        }

        private LicenseProvider Provider(Func<LicenseMapping[]> answer)
        {
            var infoComparer = new LicenseInformationEqualityComparer();
            var pipeline = new ChainedCachingPipeline<LicenseMappingContainer>(
                new CacheSemaphoreStorage(),
                new ICache[] { new MemoryCache(_clock, new NoLogging()) },
                _clock,
                new LicenseCacheExpirationPolicy());
            return new LicenseProvider(
                new LicenseExtractor(new LicenseComparer(), new LicensePropertyExtractor(_clock)),
                new Backend(answer),
                pipeline,
                new LicenseMappingEqualityComparer(infoComparer),
                infoComparer,
                new NoTracking(),
                new TaskRunner());
        }

        private static LicenseMapping Mapping(string id, LicenseType type, string appId, params string[] serviceIds)
        {
            var license = new LicenseInformation
            {
                LicenseId = id,
                Type = type,
                App = new AppInformation { Id = appId, AppType = AppType.Bundle }
            };
            return new LicenseMapping("user@example.test", license, serviceIds);
        }

        /// <summary>
        /// Plays the licence backend: answers with the mappings the test gives, or throws.
        /// </summary>
        private sealed class Backend : ILicenseBackend
        {
            private readonly Func<LicenseMapping[]> _answer;
            public Backend(Func<LicenseMapping[]> answer) => _answer = answer;
            public Task<LicenseMapping[]> GetLicenseMappingsAsync() => Task.Run(_answer);
        }

        private sealed class NoTracking : ILicenseUpdateTracker
        {
            public void TrackLicenseUpdate(ICollection<LicenseMapping> previousMappings, ICollection<LicenseMapping> newMappings) { }
        }

        private sealed class TestClock : IClock
        {
            public DateTime UtcNow { get; } = new DateTime(2024, 6, 1, 12, 0, 0, DateTimeKind.Utc);
            public DateTime Now => UtcNow.ToLocalTime();
            public DateTimeOffset OffsetUtcNow => UtcNow;
        }

        private sealed class NoLogging : IDelicateLoggerFactory, IDelicateLogger
        {
            public IDelicateLogger CreateLogger<T>() => this;
            public void Debug(string message) { }
            public void Debug(string messageTemplate, params string[] propertyValues) { }
            public void Information(string message) { }
            public void Information(string messageTemplate, params string[] propertyValues) { }
            public void Warning(string message) { }
            public void Error(string message) { }
            public void Error(Exception ex, string message) { }
        }
    }
}
