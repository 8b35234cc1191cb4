/*
 * Lists the SSL and TLS protocol versions. Each member carries an SchannelName attribute with its
 * name string, for example "TLS 1.2" on Tls12.
 */
namespace Dalrotia.Spotlight.Service.Core.Services.SecurityProtocols
{
    public enum SecurityProtocolVersion
    {
        [SchannelName("SSL 2.0")]
        Ssl2,
        [SchannelName("SSL 3.0")]
        Ssl3,
        [SchannelName("TLS 1.0")]
        Tls10,
        [SchannelName("TLS 1.1")]
        Tls11,
        [SchannelName("TLS 1.2")]
        Tls12,
        [SchannelName("TLS 1.3")]
        Tls13,
    }
}
