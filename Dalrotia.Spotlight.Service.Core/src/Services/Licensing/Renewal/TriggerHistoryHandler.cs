/*
 * Renewal-side handler that finds the license behind a trigger in the trigger history and converts
 * it to payment license details. The history is filled when the expiration notifier creates
 * triggers. The action argument is ignored. The result is none for a trigger the history has no
 * entry for.
 */
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal
{
    [ExportEx(typeof(ILicenseRetrievalHandler))]
    internal class TriggerHistoryHandler : ILicenseRetrievalHandler
    {
        #region Constructors

        public TriggerHistoryHandler(
            ITriggerHistory history,
            IPaymentLicenseDetailsConverter converter)
        {
            _history = history;
            _converter = converter;
        }

        #endregion

        #region ILicenseRetrievalHandler

        public Maybe<PaymentLicenseDetails> Retrieve(
            Trigger trigger,
            NotificationAction action)
        {
            Guard.NotNull(
                trigger,
                nameof(trigger));

            var license = _history.GetLicense(trigger);

            // The converter runs only when a license was found, so it is never called with an
            // absent value.
            return license.Select(_converter.Convert);
        }

        #endregion

        #region fields

        private readonly ITriggerHistory _history;
        private readonly IPaymentLicenseDetailsConverter _converter;

        #endregion
    }
}
