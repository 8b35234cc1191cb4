/*
 * Holds string constants naming general settings; all but one come from nameof and so match their
 * identifiers exactly.
 */
namespace Dalrotia.Spotlight.Common.Utils.Configuration
{
    public static class GeneralSettingsKeys
    {
        public const string Installed = nameof(Installed);

        public const string LastNotificationShownTime = nameof(LastNotificationShownTime);

        public const string LastNotificationCloseTime = nameof(LastNotificationCloseTime);

        /// <summary>
        /// This key's stored text differs from the constant name, so renaming the constant leaves
        /// the key unchanged, while editing the literal changes which entry is read.
        /// </summary>
        public const string LastTriggerExecutionSettingsKey = "LastDailyTriggerExecution";

        public const string TrialApplied = nameof(TrialApplied);

        public const string IpmScheduleTypeOverride = nameof(IpmScheduleTypeOverride);

        public const string LastStagingResetTimeUtc = nameof(LastStagingResetTimeUtc);

        public const string StagingResetCount = nameof(StagingResetCount);

        public const string DatabaseCheck = nameof(DatabaseCheck);

        public const string TrackPurchase = nameof(TrackPurchase);

        public const string VersionBeforeManualUpdate = nameof(VersionBeforeManualUpdate);

        public const string OsDiskType = nameof(OsDiskType);
    }
}
