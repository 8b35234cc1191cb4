using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile
{
    /// <summary>
    /// Parses raw rules from string format into tuning objects.
    /// </summary>
    public interface IRulesParser
    {
        /// <summary>
        /// Fills the given map instead of returning rules.
        /// </summary>
        void ParseRules(List<string> rules, IPrivacyMap privacyMap);
    }
}
