/*
 * Supplies the installation date for the Client section of the user-activity event payload.
 */
using System.Collections.Generic;
using DryIocAttributes;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.UserActivity
{
    [ExportEx(typeof(IUserActivityPayloadProvider))]
    internal sealed class InstallationPayloadProvider : IUserActivityPayloadProvider
    {
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;

        public InstallationPayloadProvider(ISpotlightInstallationDate installationDate)
        {
            _spotlightInstallationDate = installationDate;
        }

        public (PayloadSection, IReadOnlyDictionary<string, object>) GetProperties()
        {
            var section = PayloadSection.Client;
            // A known date is converted to UTC and written in the round-trip "O" format. An
            // unknown date still produces the "installation_date" key, with a null value.
            var properties = new Dictionary<string, object>
            {
                {
                    "installation_date",
                    _spotlightInstallationDate.Value
                        .MatchOrDefault(date => date.ToUniversalTime().ToString("O"), null)
                }
            };

            return (section, properties);
        }
    }
}
