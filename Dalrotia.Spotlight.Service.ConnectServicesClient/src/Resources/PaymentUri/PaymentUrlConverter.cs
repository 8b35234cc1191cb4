/*
 * Turns a PaymentUrl into an absolute Uri, then passes it through every injected
 * IPaymentUrlModifier in enumeration order. Each modifier gets the previous one's output plus the
 * original PaymentUrl. A URL that does not parse is logged and yields None, and then no modifier
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    [ExportEx(typeof(IPaymentUrlConverter))]
    internal sealed class PaymentUrlConverter : IPaymentUrlConverter
    {
        private readonly IEnumerable<IPaymentUrlModifier> _paymentUrlModifiers;
        private readonly ILogger _logger = LoggerFactory.GetLogger<PaymentUrlConverter>();

        public PaymentUrlConverter(IEnumerable<IPaymentUrlModifier> paymentUrlModifiers)
        {
            _paymentUrlModifiers = paymentUrlModifiers;
        }

        public Maybe<Uri> Convert(PaymentUrl input)
        {
            // With an empty modifier collection, Aggregate returns the parsed URI untouched.
            return ConvertToUri(input.Url).Select(uri =>
                _paymentUrlModifiers.Aggregate(uri,
                    (current, modifier) => modifier.Modify(current, input)));
        }

        private Maybe<Uri> ConvertToUri(string rawUrl)
        {
            // UriKind.Absolute rejects relative strings such as "/checkout" as well as malformed
            // ones, so both take the error path below.
            if (Uri.TryCreate(rawUrl, UriKind.Absolute, out var uri))
            {
                return uri;
            }

            _logger.Error("Getting payment url failed, received an invalid url: {RawUrl}", rawUrl);
            return Maybe<Uri>.None;
        }
    }
}
