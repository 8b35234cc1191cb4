using System;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Caching.Implementation;
using Dalrotia.Spotlight.Common.Utils.Logging.Sensitive;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Xunit;

namespace Spotlight.Tests.CommonUtils
{
    // Two cache layers in a chain, as the license and HTTP caches build them, with a clock the
    // test moves.
    public class CachingPipelineTests
    {
        private class TestClock : IClock
        {
            public DateTime UtcNow { get; set; } = new DateTime(2024, 1, 1, 10, 0, 0, DateTimeKind.Utc);
            public DateTime Now => UtcNow.ToLocalTime();
            public DateTimeOffset OffsetUtcNow => UtcNow;
        }

        private class FiveMinutes : ICacheExpirationPolicy<string>
        {
            public Maybe<TimeSpan> GetExpirationTimeout(string value) => TimeSpan.FromMinutes(5);
            public Maybe<TimeSpan> GetStaleExpirationTimeout() => TimeSpan.FromHours(1);
        }

        // The persistent layer of the product is another cache type; the pipeline locks per key and
        // cache type, so the two layers must differ in type here as well.
        private class PersistentLayer : MemoryCache
        {
            public PersistentLayer(IClock clock) : base(clock, new NoLogging())
            {
            }
        }

        // The product's loggers secure the log folder through Windows ACLs when they start, which
        // Mono cannot do; the cache's log lines are dropped here.
        private class NoLogging : IDelicateLoggerFactory, IDelicateLogger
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

        private readonly TestClock _clock = new TestClock();
        private readonly MemoryCache _outer;
        private readonly PersistentLayer _inner;
        private readonly ChainedCachingPipeline<string> _pipeline;
        private readonly ICacheKey _key = new CacheKey("/v2/licenses");

        public CachingPipelineTests()
        {
            _outer = new MemoryCache(_clock, new NoLogging());
            _inner = new PersistentLayer(_clock);
            _pipeline = new ChainedCachingPipeline<string>(new CacheSemaphoreStorage(), new ICache[] { _outer, _inner }, _clock, new FiveMinutes());
        }

        [Fact]
        public async Task FreshValue_IsServedFromCache_ExpiredOne_IsHandedToTheFactoryAsStale()
        {
            var calls = 0;
            Assert.Equal("v1", (await _pipeline.GetOrUpdateAsync(_key, stale => { calls++; return Task.FromResult(Maybe.Some("v1")); })).ValueOr(""));
            Assert.Equal("v1", _pipeline.GetOrUpdate(_key, stale => { calls++; return "v2"; }).ValueOr(""));
            Assert.Equal(1, calls);

            _clock.UtcNow = _clock.UtcNow.AddMinutes(6);
            Maybe<string> seenStale = Maybe.None;
            Assert.Equal("v2", _pipeline.GetOrUpdate(_key, stale => { seenStale = stale; return "v2"; }).ValueOr(""));
            Assert.Equal("v1", seenStale.ValueOr(""));
            Assert.Equal("v2", _inner.Get<string>(_key.ToString()).ValueOr(""));

            _clock.UtcNow = _clock.UtcNow.AddHours(2);
            _pipeline.GetOrUpdate(_key, stale => { seenStale = stale; return Maybe.None; });
            Assert.False(seenStale.HasValue());
        }

        [Fact]
        public void InnerLayerHit_FillsTheOuterLayer_NonUpdatingReadStoresNothing_NoneKeepsTheCache()
        {
            _inner.Put(_key.ToString(), "persisted", TimeSpan.FromMinutes(5));
            Assert.Equal("persisted", _pipeline.GetOrUpdate(_key, _ => "backend").ValueOr(""));
            Assert.Equal("persisted", _outer.Get<string>(_key.ToString()).ValueOr(""));

            var other = new CacheKey("/apps");
            Assert.Equal("computed", _pipeline.GetNonUpdating(other, _ => "computed").ValueOr(""));
            Assert.False(_outer.Get<string>("/apps").HasValue());
            Assert.False(_inner.Get<string>("/apps").HasValue());

            _pipeline.CreateAndAdd(_key, current => current.Select(value => value + "+1"));
            Assert.Equal("persisted+1", _inner.Get<string>(_key.ToString()).ValueOr(""));
            _pipeline.CreateAndAdd(_key, _ => Maybe.None);
            Assert.Equal("persisted+1", _outer.Get<string>(_key.ToString()).ValueOr(""));
        }
    }
}
