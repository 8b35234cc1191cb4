/*
 * Immutable record of one trigger evaluation: when it ran in UTC, which trigger was evaluated, and
 * for which license. The storage converts it to and from its mutable database form.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using LicenseInformation = Dalrotia.Acp.Resources.ConnectClient.LicenseInformation;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    public class TriggerEvaluationEntry
    {
        #region constructors

        public TriggerEvaluationEntry(
            DateTime timeStampUtc,
            Trigger trigger,
            LicenseInformation license)
        {
            TimeStampUtc = timeStampUtc;
            Trigger = trigger;
            License = license;
        }

        #endregion

        #region properties

        /// <summary>
        /// Taken from the evaluator's clock; the storage sorts on it to find the latest entry.
        /// </summary>
        public DateTime TimeStampUtc { get; }

        public Trigger Trigger { get; }

        public LicenseInformation License { get; }

        #endregion
    }
}
