/*
 * Defines the game booster settings with their defaults and keeps related settings consistent
 * whenever one is written. The entries in OptimizationSettingsGroup act as the feature's options.
 * Switching all of them off also switches IsFeatureOn off, and switching IsFeatureOn back on while
 * all are off restores their defaults. Writing DetectionBlacklist drops each newly blacklisted
 * path from DetectionWhitelist.
 */
using System.Collections.Generic;
using System.Linq;
using DryIocAttributes;
using JetBrains.Annotations;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Settings;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster.Settings
{
    /// <summary>
    /// Registered with DryIoc as an ISettingsProvider under the contract name "GameBooster".
    /// </summary>
    [ExportEx("GameBooster", typeof(ISettingsProvider))]
    public class GameBoosterSettingsProvider : SettingsProviderBase
    {
        /// <summary>
        /// Only OptimizePowerPlan, RestrictUserProcesses and RestrictSystemProcesses carry a
        /// GroupLocId, and those three make up _optimizationOptionKeys.
        /// </summary>
        private static readonly SettingsMap SettingsMap = new SettingsMap
        {
            {
                "EnableWidget",
                new SettingInfo
                {
                    DefaultValue = true,
                    IsUacRequired = false
                }
            },
            {
                "OptimizePowerPlan",
                new SettingInfo
                {
                    DefaultValue = false,
                    IsUacRequired = false,
                    LocId = "GameBoosterSettingsOptimizePowerPlan",
                    GroupLocId = "OptimizationSettingsGroup",
                }
            },
            {
                "RestrictUserProcesses",
                new SettingInfo
                {
                    DefaultValue = true,
                    IsUacRequired = false,
                    LocId = "GameBoosterSettingsOptimizeUserProcesses",
                    GroupLocId = "OptimizationSettingsGroup",
                }
            },
            {
                "RestrictSystemProcesses",
                new SettingInfo
                {
                    DefaultValue = false,
                    IsUacRequired = false,
                    LocId = "GameBoosterSettingsOptimizeSystemProcesses",
                    GroupLocId = "OptimizationSettingsGroup",
                }
            },
            {
                "DetectionBlacklist",
                new SettingInfo
                {
                    DefaultValue = new List<string>(),
                    IsUacRequired = false
                }
            },
            {
                "DetectionWhitelist",
                new SettingInfo
                {
                    DefaultValue = new List<string>(),
                    IsUacRequired = false
                }
            },
            {
                "TamperBlacklist",
                new SettingInfo
                {
                    DefaultValue = new List<string>(),
                    IsUacRequired = false
                }
            },
            {
                "IsFeatureOn",
                new SettingInfo
                {
                    DefaultValue = true,
                    IsUacRequired = false
                }
            }
        };

        private readonly List<string> _optimizationOptionKeys;

        public GameBoosterSettingsProvider(IGlobalSettings settings)
            : base(settings, SettingsMap, SettingsSections.GameBooster)
        {
            _optimizationOptionKeys = SettingsMap.Where(setting => setting.Value.GroupLocId == "OptimizationSettingsGroup")
                                                 .Select(setting => setting.Key)
                                                 .ToList();
        }

        public double Priority => 130;

        public override bool SetSetting<T>(string name, T value)
        {
            // The new value is stored first so that the checks below read it back through
            // GetSetting.
            base.SetSetting(name, value);
            // Example: with OptimizePowerPlan and RestrictSystemProcesses already false, setting
            // RestrictUserProcesses to false leaves all three off, so IsFeatureOn is written as
            // false.
            if (_optimizationOptionKeys.Contains(name) && AreAllOptimizationsOff())
                base.SetSetting("IsFeatureOn", false);

            // IsFeatureOn is read back from storage rather than from value. When it is now true
            // and no option is on, the options return to their defaults, which turns
            // RestrictUserProcesses back on.
            if (name == "IsFeatureOn" &&
                AreAllOptimizationsOff() &&
                GetSetting<bool>(name))
            {
                SetDefaultsForOptimizationOptions();
            }

            // Removal uses List.Contains, an exact case-sensitive match, and a value that is not a
            // List<string> counts as an empty blacklist and removes nothing.
            if (name == "DetectionBlacklist")
            {
                var whiteList = GetSetting<List<string>>("DetectionWhitelist");
                var blackListedGames = value as List<string> ?? new List<string>();

                var newWhiteList = whiteList.Where(whiteListedGamePath =>
                                                        !blackListedGames.Contains(whiteListedGamePath))
                                            .ToList();
                // The whitelist is written only when at least one entry was dropped.
                if (whiteList.Except(newWhiteList).Any())
                    base.SetSetting("DetectionWhitelist", newWhiteList);
            }
            return true;
        }

        /// <summary>
        /// Writes each option's map default in list order and stops at the first write that fails.
        /// </summary>
        private bool SetDefaultsForOptimizationOptions()
        {
            //set optimization settings to default values if activated again
           foreach(string key in _optimizationOptionKeys)
               if(!base.SetSetting(key, SettingsMap[key].DefaultValue))
                   return false;

           return true;
        }

        /// <summary>
        /// Each option is read as bool; the result is true only when none of them is on.
        /// </summary>
        private bool AreAllOptimizationsOff()
        {
            return _optimizationOptionKeys.All(name => !(GetSetting<bool>(name)));
        }

        [UsedImplicitly]
        public override string Key => "GameBooster";
    }
}
