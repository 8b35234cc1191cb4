/*
 * Stores, for each privacy level, a map from rule id to enabled flag in its own database
 * collection, named by joining the prefix and the level. Loading rebuilds the map from that
 * collection. Saving replaces the whole collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile;
using Dalrotia.Spotlight.Service.Database;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile
{
    [ExportEx(typeof(IPrivacyProfileStorage))]
    public class DbPrivacyProfileStorage : IPrivacyProfileStorage
    {
        private const string DbPrefix = "PrivacyProfile";
        private readonly IDatabaseService _databaseService;
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostPrivacyProfileService>(Component.Service);

        public DbPrivacyProfileStorage(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        public Dictionary<int, bool> LoadProfile(PrivacyLevel level)
        {
            try
            {
                // ToDictionary throws if two stored rows share a RuleId, and that case lands in
                // the catch below like any other read failure.
                return _databaseService.GetCollection<DbPrivacyProfileStorageItem>($"{DbPrefix}{level}").ToDictionary(item => item.RuleId, item => item.IsEnabled);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to load {Level} privacy profile", level);
                // A failed read returns an empty map instead of throwing, so callers cannot tell a
                // read error from an empty profile.
                return new Dictionary<int, bool>();
            }
        }

        public void SaveProfile(Dictionary<int, bool> profile, PrivacyLevel level)
        {
            _databaseService.CreateOrRewriteCollection($"{DbPrefix}{level}", profile.Select(item => new DbPrivacyProfileStorageItem(item.Key, item.Value)));
        }
    }
}
