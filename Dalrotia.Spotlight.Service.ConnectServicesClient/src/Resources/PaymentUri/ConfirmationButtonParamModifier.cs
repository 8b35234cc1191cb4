/*
 * Payment URL modifier that adds x-showconfibtn=closebtn to every payment URI, ignoring the
 * PaymentUrl; if the parameter already exists, its original value is kept.
 */
using System;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    [ExportEx(typeof(IPaymentUrlModifier))]
    internal class ConfirmationButtonParamModifier : IPaymentUrlModifier
    {
        public Uri Modify(Uri input, PaymentUrl paymentUrl)
        {
            return input.AppendQueryParam("x-showconfibtn", "closebtn", WhenExists.PreserveOriginalValue);
        }
    }
}
