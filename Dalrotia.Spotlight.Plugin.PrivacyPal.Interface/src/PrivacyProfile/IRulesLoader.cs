using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile
{
    /// <summary>
    /// Loads rules from file.
    /// </summary>
    public interface IRulesLoader
    {
        /// <summary>
        /// Raw rule lines, passed unparsed to IRulesParser.
        /// </summary>
        List<string> LoadRules();
    }
}
