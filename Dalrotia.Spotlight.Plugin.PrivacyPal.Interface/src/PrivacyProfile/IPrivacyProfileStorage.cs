/*
 * Stores one profile per privacy level as a map from integer key to enabled flag.
 */
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile
{
    public interface IPrivacyProfileStorage
    {
        /// <summary>
        /// Returns the saved map for the given level.
        /// </summary>
        Dictionary<int, bool> LoadProfile(PrivacyLevel level);

        /// <summary>
        /// Writes the map under the given level.
        /// </summary>
        void SaveProfile(Dictionary<int, bool> profile, PrivacyLevel level);
    }
}
