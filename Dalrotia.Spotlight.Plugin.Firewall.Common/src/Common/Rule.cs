/*
 * Immutable application rule: the constructor fixes the id, action, description, executable path,
 * trust level and category, and get-only properties read them.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    [Serializable]
    public class Rule
    {
        /// <summary>
        /// Arguments are stored as given, without validation; description and appPath are adjacent
        /// strings, so swapping them still compiles.
        /// </summary>
        public Rule(string id, RuleAction ruleAction, string description, string appPath, TrustLevel trustLevel, AppCategory appCategory)
        {
            Id = id;
            RuleAction = ruleAction;
            Description = description;
            AppPath = appPath;
            TrustLevel = trustLevel;
            AppCategory = appCategory;
        }

        public string Id { get; }

        public RuleAction RuleAction { get; }

        public string Description { get; }

        public string AppPath { get; }

        public TrustLevel TrustLevel { get; }

        public AppCategory AppCategory { get; }
    }
}
