/*
 * Pairs a certificate with a store name; the constructor rejects a null certificate through the
 * guard, while the store name is kept as given.
 */
using System.Security.Cryptography.X509Certificates;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Common.Updater.Installers.Certificates;

internal sealed class CertificateInfo
{
    public CertificateInfo(X509Certificate2 certificate, StoreName storeName)
    {
        Certificate = Guard.NotNull(certificate, nameof(certificate));
        StoreName = storeName;
    }

    public X509Certificate2 Certificate { get; }
    public StoreName StoreName { get; }
}
