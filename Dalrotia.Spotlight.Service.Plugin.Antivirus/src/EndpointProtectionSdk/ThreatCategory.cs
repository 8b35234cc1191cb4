/*
 * Holds a threat category name with an active flag and compares two categories by value.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    public class ThreatCategory : IEquatable<ThreatCategory>
    {
        public ThreatCategory(string category, bool active)
        {
            Category = category;
            Active = active;
        }

        public string Category { get; }
        public bool Active { get; }

        /// <summary>
        /// Names match ignoring case under the current culture, and the flags must be equal:
        /// ("Adware", true) equals ("ADWARE", true) but not ("Adware", false).
        /// </summary>
        public bool Equals(ThreatCategory other)
        {
            return Category.Equals(other.Category, StringComparison.CurrentCultureIgnoreCase) && Active == other.Active;
        }
    }
}
