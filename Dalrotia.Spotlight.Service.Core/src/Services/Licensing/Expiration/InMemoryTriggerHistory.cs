/*
 * Keeps, in process memory only, the license that each trigger was created for, so it can be
 * looked up later by trigger. Entries last only as long as the instance does. Adding an equal
 * trigger again replaces the license stored for it.
 */
using System.Collections.Generic;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using Serilog;
using LicenseInformation = Dalrotia.Acp.Resources.ConnectClient.LicenseInformation;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    [ExportEx(typeof(ITriggerHistory))]
    public class InMemoryTriggerHistory : ITriggerHistory
    {
        #region ITriggerHistory

        public void Add(
            Trigger trigger,
            LicenseInformation license)
        {
            Guard.NotNull(
                trigger,
                nameof(trigger));
            Guard.NotNull(
                license,
                nameof(license));

            // The indexer overwrites an existing key instead of throwing, as Dictionary.Add would,
            // so re-adding a trigger is allowed.
            _triggers[trigger] = license;
        }

        public Maybe<LicenseInformation> GetLicense(
            Trigger trigger)
        {
            Guard.NotNull(
                trigger,
                nameof(trigger));

            // Returns none for a trigger that was never added.
            return _triggers.GetValueOrNone(trigger);
        }

        #endregion

        #region fields

        /// <summary>
        /// Lookups rely on Trigger's own equality and hash code to match keys.
        /// </summary>
        private readonly IDictionary<Trigger, LicenseInformation> _triggers =
            new Dictionary<Trigger, LicenseInformation>();

        #endregion
    }
}
