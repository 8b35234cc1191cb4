/*
 * Gets payment license details for a trigger and a notification action. The result is wrapped in
 * Maybe, so there may be no details.
 */
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal
{
    interface ILicenseRetrieval
    {
        Maybe<PaymentLicenseDetails> Retrieve(Trigger trigger, NotificationAction action);
    }
}
