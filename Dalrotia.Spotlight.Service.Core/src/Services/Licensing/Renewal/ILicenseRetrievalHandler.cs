/*
 * Has the same Retrieve signature as ILicenseRetrieval: it takes a trigger and a notification
 * action and returns payment license details wrapped in Maybe.
 */
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal
{
    interface ILicenseRetrievalHandler
    {
        Maybe<PaymentLicenseDetails> Retrieve(Trigger trigger, NotificationAction action);
    }
}
