/*
 * Decides when the staging flow should start over and carries out the reset. Campaign history and
 * state storage are cleared first. Then a reset count and the time of the last reset are written
 * to the internal section of the global settings.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using System;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Core.Staging.FlowReset
{
    [ExportEx(typeof(IStagingFlowResetController))]
    internal class StagingFlowResetController : IStagingFlowResetController
    {
        public StagingFlowResetController(ICampaignHistoryCleaner campaignHistoryCleaner,
            IGlobalSettings settings,
            IStateStorageCleanup stateStorageCleanup,
            IClock clock
            )
        {
            _campaignHistoryCleaner = campaignHistoryCleaner;
            _stateStorageCleanup = stateStorageCleanup;
            _clock = clock;
            _settings = settings;
        }

        /// <summary>
        /// Both conditions must hold. The active stage's name must exactly match one of the listed
        /// names, compared case-sensitively, and the timestamp must be more than 15 days old.
        /// </summary>
        public bool IsResetRequired(IStage stage, Maybe<DateTime> timestamp) =>
            IsEligibleForReset(stage) &&
            IsLongEnoughInStage(timestamp);

        public void ResetStagingFlow()
        {
            _campaignHistoryCleaner.Clear();
            _stateStorageCleanup.Clear();
            PersistStagingResetInformation();
        }

        private static readonly string[] LastStageNamesEligibleToResetStagingFlow = new [] { 
            "BackgroundScanNotificationsMainStage", 
            "MigratedProUserActivationStage", 
            "IdleHaltStage" 
        };

        private static bool IsEligibleForReset(IStage activeStage) => LastStageNamesEligibleToResetStagingFlow.Any(name => activeStage.Name.Equals(name));

        /// <summary>
        /// If now minus the timestamp is 15.5 days, this is true; at exactly 15 days it is false.
        /// With no timestamp, the stage never counts as long enough.
        /// </summary>
        private bool IsLongEnoughInStage(Maybe<DateTime> timestamp) => timestamp.Match(
            date => _clock.UtcNow.Subtract(date).TotalDays > 15,
            () => false);

        private void PersistStagingResetInformation()
        {
            // The count must be updated before the time is written, because a missing count is
            // seeded from whether a reset time already exists. No count and no time gives 0 + 1 =
            // 1; no count but an earlier time gives 1 + 1 = 2; a stored 3 gives 4.
            IncreaseStagingResetCount();
            SetLastStagingResetTime();
        }

        private void SetLastStagingResetTime() => 
            _settings.Write(SettingsSections.Internal, LastStagingResetTimeUtc, _clock.UtcNow);

        private void IncreaseStagingResetCount() => _settings.Write(SettingsSections.Internal, StagingResetCount, 
                _settings.Read<uint>(SettingsSections.Internal, StagingResetCount).ValueOr(WasStagingEverReset() ? 1u : 0u) + 1u);

        private bool WasStagingEverReset() => _settings.Read<DateTime>(SettingsSections.Internal, LastStagingResetTimeUtc).HasValue();

        private const string LastStagingResetTimeUtc = "LastStagingResetTimeUtc";
        private const string StagingResetCount = "StagingResetCount";

        private readonly ICampaignHistoryCleaner _campaignHistoryCleaner;
        private readonly IStateStorageCleanup _stateStorageCleanup;
        private readonly IGlobalSettings _settings;
        private readonly IClock _clock;
    }
}
