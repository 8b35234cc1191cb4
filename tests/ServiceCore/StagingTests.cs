using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Core.Staging;
using Dalrotia.Spotlight.Service.Core.Staging.FlowReset;
using Dalrotia.Spotlight.Service.Core.Staging.Stages;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage.Conditions;
using Dalrotia.Spotlight.Service.Database;
using Xunit;

namespace Spotlight.Tests.ServiceCore
{
    // The staging engine over three of its stages, its state storage and its flow reset: which
    // stage is active, what it allows, and that the flow only moves forward until it is reset.
    public class StagingTests
    {
        private readonly FakeClock _clock = new FakeClock { UtcNow = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Utc) };
        private readonly Condition _startPageCondition = new Condition { Met = true };
        private readonly Condition _recentlyInstalled = new Condition { Met = true };
        private readonly Pause _noActiveUser = new Pause();
        private readonly GlobalSettings _settings;
        private readonly CampaignHistory _campaignHistory;
        private readonly StagingEngine _engine;

        public StagingTests()
        {
            _settings = new GlobalSettings(new Storage());
            _campaignHistory = new CampaignHistory(_settings, _clock);
            var storage = new StateStorage(new Database(), _clock);
            var strategy = new StageEvaluationStrategy(storage);
            var stages = new IStage[]
            {
                new IdleHaltStage(),
                new AfterStartPageStage(_recentlyInstalled),
                new StartPageStage(strategy, new StartConditions { _startPageCondition }, _noActiveUser, new Pause())
            };
            _engine = new StagingEngine(stages, new StageComparer(), storage,
                new UrlParametersProvider(Enumerable.Empty<IStageUrlParametersProvider>()),
                new StagingFlowResetController(new CampaignHistoryCleaner(_campaignHistory), _settings, storage, _clock));
        }

        [Fact]
        public void ActiveStage_IsTheFirstActiveOneInOrder_AndTheFlowNeverGoesBack()
        {
            Assert.True(CanRun(StagingOperation.Idle));
            Assert.False(CanRun(StagingOperation.OpenUIPage));
            Assert.Equal("StartPageStage", ActiveStage());

            _startPageCondition.Met = false;
            Assert.False(CanRun(StagingOperation.Idle));
            Assert.Equal("AfterStartPageStage", ActiveStage());

            // The search starts at the stored stage, so the start page does not come back.
            _startPageCondition.Met = true;
            Assert.False(CanRun(StagingOperation.Idle));
            Assert.Equal("AfterStartPageStage", ActiveStage());

            _recentlyInstalled.Met = false;
            Assert.False(CanRun(StagingOperation.Idle));
            Assert.Equal("IdleHaltStage", ActiveStage());
        }

        [Fact]
        public void PausedStage_AllowsNothing_AndRunsAgainAsResumed()
        {
            _noActiveUser.Reason = PauseReason.NoActiveWindowsUser;
            Assert.False(CanRun(StagingOperation.Idle));
            Assert.Equal("StartPageStage, paused", ActiveStage());

            _noActiveUser.Reason = null;
            Assert.True(CanRun(StagingOperation.Idle));
            Assert.Equal("StartPageStage", ActiveStage());
        }

        [Fact]
        public void FlowReset_AfterMoreThan15DaysInTheLastStage_StartsOverAndClearsCampaignHistory()
        {
            _startPageCondition.Met = false;
            _recentlyInstalled.Met = false;
            _campaignHistory.IncrementImpressions(new CampaignInfo("discount_2", "a"));
            Assert.False(CanRun(StagingOperation.Idle));
            Assert.Equal("IdleHaltStage", ActiveStage());
            _startPageCondition.Met = true;

            _clock.UtcNow += TimeSpan.FromDays(15) - TimeSpan.FromMinutes(2);
            Assert.False(CanRun(StagingOperation.Idle));
            Assert.Equal("IdleHaltStage", ActiveStage());
            Assert.False(_settings.Read<uint>(SettingsSections.Internal, "StagingResetCount").HasValue());

            _clock.UtcNow += TimeSpan.FromHours(1);
            Assert.True(CanRun(StagingOperation.Idle));
            Assert.Equal("StartPageStage", ActiveStage());
            Assert.Equal(1u, _settings.Read<uint>(SettingsSections.Internal, "StagingResetCount").ValueOr(0u));
            Assert.Equal(0u, _campaignHistory.GetImpressions("discount_2"));
        }

        /// <summary>Each check a minute after the one before, as the stored states are ordered by time.</summary>
        private bool CanRun(StagingOperation operation)
        {
            _clock.UtcNow += TimeSpan.FromMinutes(1);
            return _engine.CanRun(operation);
        }

        private string ActiveStage() => (string)_engine.GetProperties().Single(p => p.Key == "stage").Value;

        private sealed class Condition : IRecentlyInstalledCondition
        {
            public bool Met { get; set; }

            public bool IsMet() => Met;
        }

        private sealed class Pause : INoActiveWindowsUserPauseCondition, IPendingRebootPauseCondition
        {
            public PauseReason? Reason { get; set; }

            public Maybe<PauseReason> Evaluate() => Reason.HasValue ? Maybe.Some(Reason.Value) : Maybe.None;
        }

        private sealed class StartConditions : List<ICondition>, IStartPageConditions
        {
        }

        /// <summary>Settings kept as the serialized text the registry would hold.</summary>
        internal sealed class Storage : IKeyValueStorage
        {
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

            public T Read<T>(SettingsSections section, string name, T defaultValue) =>
                SettingsSerializer.TryDeserialize(_values.TryGetValue($"{section}\\{name}", out var text) ? text : null, defaultValue);

            public IEnumerable<RawSetting> ReadAll(SettingsSections section) =>
                _values.Where(pair => pair.Key.StartsWith($"{section}\\"))
                       .Select(pair => new RawSetting { Name = pair.Key.Substring(section.ToString().Length + 1), Value = pair.Value })
                       .ToList();

            public bool Write<T>(SettingsSections section, string name, T value)
            {
                _values[$"{section}\\{name}"] = SettingsSerializer.Serialize(value);
                return true;
            }

            public bool Delete(SettingsSections section, string name) => _values.Remove($"{section}\\{name}");
        }

        /// <summary>In-memory collections in place of the LiteDB file.</summary>
        private sealed class Database : IDatabaseService
        {
            private readonly Dictionary<string, List<object>> _collections = new Dictionary<string, List<object>>();

            public List<T> GetCollection<T>(string collectionName) =>
                _collections.TryGetValue(collectionName, out var items) ? items.Cast<T>().ToList() : new List<T>();

            public bool UpdateOrInsert<T>(string collectionName, T item)
            {
                if (!_collections.ContainsKey(collectionName))
                {
                    _collections[collectionName] = new List<object>();
                }

                _collections[collectionName].Add(item);
                return true;
            }

            public bool CreateOrRewriteCollection<T>(string collectionName, IEnumerable<T> items)
            {
                _collections[collectionName] = items.Cast<object>().ToList();
                return true;
            }

            public List<string> GetCollectionNames() => _collections.Keys.ToList();
            public List<T> Find<T>(string collectionName, Expression<Func<T, bool>> expression) => GetCollection<T>(collectionName).Where(expression.Compile()).ToList();
            public bool UpdateOrInsertList<T>(string collectionName, IEnumerable<T> items) => items.All(item => UpdateOrInsert(collectionName, item));
            public bool Delete<T>(string collectionName, int id) => throw new NotSupportedException();
            public bool Delete<T>(string collectionName, Expression<Func<T, bool>> expression) => throw new NotSupportedException();
            public bool DeleteCollection(string collectionName) => _collections.Remove(collectionName);
            public void Shrink() { }
            public void Dispose() { }
        }
    }
}
