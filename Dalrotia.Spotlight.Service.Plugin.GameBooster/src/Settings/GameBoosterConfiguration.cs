/*
 * Serializable snapshot of the game booster state: its settings, the on/off flag and the game path
 * lists grouped by list type.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Settings;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster.Settings
{
    [System.Serializable]
    internal class GameBoosterConfiguration
    {
        public GameBoosterSettings Settings { get; set; }

        public bool IsFeatureOn { get; set; }

        private IDictionary<GameBoosterListType, ISet<string>> _gameLists = new Dictionary<GameBoosterListType,ISet<string>>();
        /// <summary>
        /// The setter replaces null with an empty dictionary, so GameLists is never null and
        /// callers can add or look up entries without checking.
        /// </summary>
        public IDictionary<GameBoosterListType, ISet<string>> GameLists
        {
            get
            {
                return _gameLists;
            }
            set
            {
                _gameLists = value ?? new Dictionary<GameBoosterListType, ISet<string>>();
            }
        }
    }
}
