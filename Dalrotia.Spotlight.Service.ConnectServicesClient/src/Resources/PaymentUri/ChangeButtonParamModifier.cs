/*
 * Payment URL modifier that adds x-nochbtn=true only when the payment operation is exactly
 * "renew", keeping any value already present; other operations get the input URI back unchanged.
 */
using System;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    [ExportEx(typeof(IPaymentUrlModifier))]
    internal class ChangeButtonParamModifier : IPaymentUrlModifier
    {
        public Uri Modify(Uri input, PaymentUrl paymentUrl)
        {
            return paymentUrl.Operation != "renew"
                ? input
                : input.AppendQueryParam("x-nochbtn", "true",
                    WhenExists.PreserveOriginalValue);
        }
    }
}
