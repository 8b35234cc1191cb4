/*
 * Holds one query parameter as a preformatted key=value string. Both parts must be non-empty, and
 * neither is URL-encoded here.
 */
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    public class UrlParam : IUrlParam
    {
        private readonly string _value;

        public UrlParam(string key, string value)
        {
            Guard.NotNullOrEmpty(key, "key");
            Guard.NotNullOrEmpty(value, "value");
            _value = key + "=" + value;
        }

        public override string ToString() => _value;
    }
}
