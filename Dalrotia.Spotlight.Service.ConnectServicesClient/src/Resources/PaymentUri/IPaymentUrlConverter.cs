/*
 * Converts a PaymentUrl into a Uri wrapped in a Maybe, so the conversion can yield nothing.
 */
using System;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    internal interface IPaymentUrlConverter
    {
        Maybe<Uri> Convert(PaymentUrl input);
    }
}
