/*
 * Builds a GameBoosterConfiguration from the settings provider imported under the GameBooster key.
 * It reads three boolean optimisation flags, the IsFeatureOn flag and three named path lists. Each
 * Create call reads the provider afresh and returns a new object, so callers get a snapshot that
 * later setting changes do not alter.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster.Settings
{
    [ExportEx(typeof(IGameBoosterConfigurationFactory))]
    internal class GameBoosterConfigurationFactory : IGameBoosterConfigurationFactory
    {
        private readonly ISettingsProvider _settingsProvider;

        public GameBoosterConfigurationFactory([ImportEx("GameBooster")] ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public GameBoosterConfiguration Create()
        {
            // The power plan name and description are fixed in code rather than read from
            // settings; the name is built from ProductDefinitions.CompanyName.
            var settings = new GameBoosterSettings
            {
                RestrictSystemProcesses = GetSetting<bool>("RestrictSystemProcesses"),
                RestrictUserProcesses = GetSetting<bool>("RestrictUserProcesses"),
                OptimizePowerPlan = GetSetting<bool>("OptimizePowerPlan"),
                PowerPlanDescription = "Automatically enhances the performance while you game.",
                PowerPlanName = ProductDefinitions.CompanyName + " Game booster",
            };

            return new GameBoosterConfiguration
            {
                Settings = settings,
                IsFeatureOn = GetSetting<bool>("IsFeatureOn"),
                GameLists =
                    {
                        { GameBoosterListType.GameDetectionBlackList, GetListSetting("DetectionBlacklist") },
                        { GameBoosterListType.ActiveGameWhiteList, GetListSetting("DetectionWhitelist") },
                        { GameBoosterListType.TamperBlackList, GetListSetting("TamperBlacklist") },
                    },
            };
        }

        private T GetSetting<T>(string key)
        {
            return _settingsProvider.GetSetting<T>(key);
        }

        /// <summary>
        /// A null list becomes an empty set, so each of the three list types always gets an entry,
        /// and identical paths collapse into one.
        /// </summary>
        private ISet<string> GetListSetting(string key)
        {
            return (_settingsProvider.GetSetting<List<string>>(key) ?? new List<string>()).ToHashSet();
        }
    }
}
