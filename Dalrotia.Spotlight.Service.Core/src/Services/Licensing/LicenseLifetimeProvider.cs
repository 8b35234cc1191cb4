/*
 * Builds lifetime information for a license. It keeps the original license, formats the expiration
 * date as an invariant round-trip string, and computes how long remains until expiry from the
 * injected clock.
 */
using System;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing
{
	[ExportEx(typeof(ILicenseLifetimeProvider))]
	public class LicenseLifetimeProvider : ILicenseLifetimeProvider
	{
		private readonly IClock _clock;

		public LicenseLifetimeProvider(IClock clock)
		{
			_clock = clock;
		}

		public ILicenseLifetimeInformation GetLifetimeInformation(LicenseInformation license)
		{
			Guard.NotNull(license, nameof(license));
			var expirationDateTime = license.GetExpirationDateAsUtc();
			var lifetimeInformation = new LicenseLifetimeInformation
			{
				OriginalLicense = license,
				ExpirationDate = license.ExpirationDate?.ToString("o", System.Globalization.CultureInfo.InvariantCulture),
				ExpiresIn = expirationDateTime.Subtract(_clock.UtcNow)
			};

			return lifetimeInformation;
		}

		private class LicenseLifetimeInformation : ILicenseLifetimeInformation
		{
			public LicenseInformation OriginalLicense { get; set; }
			public string ExpirationDate { get; set; }
			public TimeSpan ExpiresIn { get; set; }
		}
	}
}
