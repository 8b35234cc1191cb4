/*
 * Keeps a per-campaign impression count and last-shown time in the internal section of the global
 * settings store, keyed by campaign name. Plain reads take a read lock. Updates hold an
 * upgradeable read lock for the whole read-modify-write and take the write lock for each store
 * change, so two concurrent increments cannot both read the same old count. Records returned by
 * GetRecord read the last-shown time back through this object each time they are asked.
 */
using System;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    [ExportEx(typeof(ICampaignHistory))]
    public sealed class CampaignHistory : ICampaignHistory, IDisposable
    {
        private readonly IGlobalSettings _settings;
        private readonly IClock _clock;
        /// <summary>
        /// Guards every settings access made by this class; methods that already hold the
        /// upgradeable lock call the unlocked ReadFromSettings and let WriteToSettings upgrade to
        /// the write lock.
        /// </summary>
        private readonly ReaderWriterLockSlim _settingsLock = new ReaderWriterLockSlim();

        public CampaignHistory(IGlobalSettings settings, IClock clock)
        {
            _settings = settings;
            _clock = clock;
        }

        public uint GetImpressions(CampaignInfo campaignInfo)
        {
            string impressionsKey = GetImpressionsKey(campaignInfo);

            // A campaign with no stored count reads as 0.
            return ReadFromSettingsLocked<uint>(impressionsKey, 0);
        }

        public uint GetImpressions(string campaignName)
        {
            string impressionsKey = GetImpressionsKey(campaignName);

            return ReadFromSettingsLocked<uint>(impressionsKey, 0);
        }

        public void IncrementImpressions(CampaignInfo campaignInfo)
        {
            _settingsLock.EnterUpgradeableReadLock();
            try
            {
                string impressionsKey = GetImpressionsKey(campaignInfo);
                // Unlocked read because the upgradeable lock is already held by this method.
                uint impressions = ReadFromSettings<uint>(impressionsKey, 0);

                // Unsigned arithmetic: in an unchecked context a count of uint.MaxValue wraps to
                // 0.
                WriteToSettings(impressionsKey, impressions + 1);

                // Each increment also stamps the current UTC time as the last-shown date, which
                // CampaignRecord reads back.
                var lastShownDateKey = GetLastShownDateKey(campaignInfo.CampaignName);
                WriteToSettings(lastShownDateKey, _clock.UtcNow);
            }
            finally
            {
                _settingsLock.ExitUpgradeableReadLock();
            }
        }

        public ICampaignRecord GetRecord(string campaignName)
        {
            // The lambda defers the read, so the record reports the latest stored date when it is
            // queried, not the date at creation.
            return new CampaignRecord(() => GetLastShownDateUtc(campaignName), _clock);
        }

        public void RemoveImpressions(string campaignName)
        {
            _settingsLock.EnterUpgradeableReadLock();
            try
            {
                var impressions = GetImpressionsKey(campaignName);
                // Deletes both the count and the last-shown date; afterwards GetImpressions
                // returns 0 and GetLastShownDateUtc reads a missing key.
                RemoveFromSettings(impressions);

                var lastShownDateKey = GetLastShownDateKey(campaignName);
                RemoveFromSettings(lastShownDateKey);
            }
            finally
            {
                _settingsLock.ExitUpgradeableReadLock();
            }
        }

        public void Dispose()
        {
            _settingsLock?.Dispose();
        }

        private static string GetImpressionsKey(CampaignInfo campaignInfo)
        {
            return GetImpressionsKey(campaignInfo.CampaignName);
        }

        private static string GetImpressionsKey(string campaignName)
        {
            // For a campaign named promo the keys are impressions.promo and last_shown_utc.promo.
            return $"impressions.{campaignName}";
        }

        private static string GetLastShownDateKey(string campaignName)
        {
            return $"last_shown_utc.{campaignName}";
        }

        private Maybe<DateTime> GetLastShownDateUtc(string campaignName)
        {
            string lastShownDateKey = GetLastShownDateKey(campaignName);
            // Reads as a nullable DateTime so that a missing key yields null, which AsMaybe turns
            // into an empty Maybe.
            return ReadFromSettingsLocked<DateTime?>(lastShownDateKey).AsMaybe();
        }

        /// <summary>
        /// The default parameter is default(T), so callers that omit it get null for reference and
        /// nullable types.
        /// </summary>
        private T ReadFromSettingsLocked<T>(string key, T defaultValue = default)
        {
            _settingsLock.EnterReadLock();
            try
            {
                return ReadFromSettings(key, defaultValue);
            }
            finally
            {
                _settingsLock.ExitReadLock();
            }
        }

        private T ReadFromSettings<T>(string key, T defaultValue)
        {
            return _settings.Read(SettingsSections.Internal, key, defaultValue);
        }

        private void WriteToSettings<T>(string key, T value)
        {
            _settingsLock.EnterWriteLock();
            try
            {
                _settings.Write(SettingsSections.Internal, key, value);
            }
            finally
            {
                _settingsLock.ExitWriteLock();
            }
        }

        private void RemoveFromSettings(string keyName)
        {
            _settingsLock.EnterWriteLock();
            try
            {
                _settings.Delete(SettingsSections.Internal, keyName);
            }
            finally
            {
                _settingsLock.ExitWriteLock();
            }
        }
    }
}
