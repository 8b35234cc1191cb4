/*
 * Produces a Uri from an input Uri, using data taken from a PaymentUrl.
 */
using System;
using Dalrotia.Acp.Resources.ConnectServices;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    internal interface IPaymentUrlModifier
    {
        Uri Modify(Uri input, PaymentUrl paymentUrl);
    }
}
