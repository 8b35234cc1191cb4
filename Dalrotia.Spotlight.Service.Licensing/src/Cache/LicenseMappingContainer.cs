/*
 * Serializable holder for cached license mappings and their expiry span. ToString joins the
 * mappings with ";" and gives an empty string when Mappings is null.
 */
using System;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Licensing.Cache
{
	[Serializable]
	public class LicenseMappingContainer
	{
		public LicenseMapping[] Mappings { get; set; }
		
		public TimeSpan ExpiresIn { get; set; }

		public override string ToString()
		{
			return string.Join(";", this.Mappings?.Select(mapping => mapping.ToString()) ?? Array.Empty<string>());
		}
	}
}
