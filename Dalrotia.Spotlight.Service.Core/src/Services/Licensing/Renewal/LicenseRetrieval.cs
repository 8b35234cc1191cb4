/*
 * Asks the registered retrieval handlers, in the order the injected comparer gives, for payment
 * details. It returns the first result that holds a value, or None.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal
{
    [ExportEx(typeof(ILicenseRetrieval))]
    internal sealed class LicenseRetrieval : ILicenseRetrieval
    {
        private readonly IEnumerable<ILicenseRetrievalHandler> _handlers;
        private readonly IComparer<ILicenseRetrievalHandler> _handlerComparer;

        public LicenseRetrieval(IEnumerable<ILicenseRetrievalHandler> handlers, IComparer<ILicenseRetrievalHandler> handlerComparer)
        {
            _handlers = handlers;
            _handlerComparer = handlerComparer;
        }

        public Maybe<PaymentLicenseDetails> Retrieve(Trigger trigger, NotificationAction action)
        {
            // The handlers are sorted on every call. Because OrderBy is stable, handlers that
            // compare equal, such as two unlisted types that both get -1, keep their registration
            // order.
            return _handlers
                .OrderBy(h => h, _handlerComparer)
                .Select(handler => handler.Retrieve(trigger, action))
                .FirstSomeOrNone();
        }
    }
}
