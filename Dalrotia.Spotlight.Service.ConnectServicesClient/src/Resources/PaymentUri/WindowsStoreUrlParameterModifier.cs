/*
 * Adds winstore=true to the payment URL when the download source reports the Windows Store,
 * replacing any existing winstore value. Otherwise the URL is returned unchanged. The PaymentUrl
 * argument is not used.
 */
using System;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    [ExportEx(typeof(IPaymentUrlModifier))]
    internal sealed class WindowsStoreUrlParameterModifier : IPaymentUrlModifier
    {
        private readonly IDownloadSource _downloadSource;

        public WindowsStoreUrlParameterModifier(IDownloadSource downloadSource)
        {
            _downloadSource = downloadSource;
        }

        public Uri Modify(Uri input, PaymentUrl paymentUrl)
        {
            return _downloadSource.IsWindowsStore
                ? input.AppendQueryParam("winstore", "true", WhenExists.Replace)
                : input;
        }
    }
}
