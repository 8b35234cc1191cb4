/*
 * Serializable threat category name with an active flag.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
	[Serializable]
	public class ThreatCategory : IEquatable<ThreatCategory>
	{
		public ThreatCategory(string category, bool active)
		{
			Category = category;
			Active = active;
		}

		public string Category { get; }

		public bool Active { get; }

		public bool Equals(ThreatCategory other)
		{
			// Equal when the names match ignoring case under the current culture and the Active
			// flags agree.
			return Category.Equals(other.Category, StringComparison.CurrentCultureIgnoreCase) &&
			       Active == other.Active;
		}
	}
}
