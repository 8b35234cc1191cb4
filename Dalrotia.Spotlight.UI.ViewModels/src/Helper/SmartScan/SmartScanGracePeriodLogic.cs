/*
 * Decides whether the smart scan grace period is active, keeping its end date in the current
 * user's settings under the Debug section key GracePeriodEnd. IsGracePeriod answers from that
 * stored date whenever one exists. Only when nothing is stored does it derive the end from the
 * license creation date, store it and compare it with the clock. StartGracePeriod overwrites the
 * stored value, so later checks answer from the new date.
 */
using System;

using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;

using DryIoc;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan
{
    /// <summary>
    /// This service offers the ability to start a grace period after which the user will not be able to use
    /// smart scan.
    /// The grace period length is tentatively against a given license by checking it's creation date.
    /// </summary>
    [ExportEx(typeof(ISmartScanGracePeriodLogic))]
    public class SmartScanGracePeriodLogic : ISmartScanGracePeriodLogic
    {
        /// <summary>
        /// Days added to the start date. For example, a license created on the 1st of a 31-day
        /// month gets a grace period ending 60 days later, on the 2nd day of the month after next.
        /// </summary>
        private const int GracePeriodInDays = 60;
        private readonly ICurrentUserSettings _settings;
        private readonly IClock _clock;
        private readonly ILogger _logger = LoggerFactory.GetLogger<SmartScanGracePeriodLogic>(Component.UI);

        public SmartScanGracePeriodLogic(ICurrentUserSettings settings, IClock clock)
        {
            _settings = settings;
            _clock = clock;
        }

        /// <inheritdoc />
        public bool IsGracePeriod(LicenseInformation license)
        {
            // DateTime.MinValue is the default returned when the setting is absent, so it stands
            // for "not stored yet".
            var gracePeriodEnd = _settings.Read(SettingsSections.Debug, "GracePeriodEnd", DateTime.MinValue);

            // A stored end date in the future wins without looking at the license.
            if (gracePeriodEnd > _clock.UtcNow)
            {
                _logger.Debug("Smart scan grace period = true (based on registry value)");

                return true;
            }

            // A stored end date in the past means the period has expired. The license is not
            // consulted again.
            if (gracePeriodEnd > DateTime.MinValue)
            {
                _logger.Debug("Smart scan grace period = false (based on registry value)");

                return false;
            }

            if (license is null)
            {
                _logger.Error("Failed to check SmartScan grace period conditions: license is null");

                return false;
            }

            _logger.Verbose("License:\r\n created {Created},\r\n modified {Modified},\r\n expires {Expires}", license.CreationDate, license.ModifyDate, license.ExpirationDate);

            // Match takes one function for a present creation date and one for a missing one. The
            // boolean it returns is the method's result.
            var endOfGracePeriod = license.TryGetCreationDateAsUtc()
                                          .Match(
                                               date =>
                                               {
                                                   var endDate = date.AddDays(GracePeriodInDays);

                                                   // Stores the derived end so that later calls take
                                                   // the settings branch, even after the date has
                                                   // passed.
                                                   _settings.Write(SettingsSections.Debug, "GracePeriodEnd", endDate);

                                                   // For example, a creation date 10 days ago gives an
                                                   // end date 50 days ahead, so the result is true.
                                                   var enabled = endDate > _clock.UtcNow;

                                                   _logger.Debug("Smart scan grace period = {Enabled} (based on license date)", enabled);

                                                   return enabled;
                                               },
                                               () =>
                                               {
                                                   _logger.Error("Failed to check SmartScan grace period conditions: license creation date is null");

                                                   return false;
                                               });

            return endOfGracePeriod;
        }

        /// <inheritdoc />
        public void StartGracePeriod()
        {
            // Replaces any stored or license-derived end, starting a full 60-day period from the
            // current UTC time.
            _settings.Write(
                SettingsSections.Debug,
                "GracePeriodEnd",
                DateTime.UtcNow.AddDays(GracePeriodInDays));
        }
    }
}
