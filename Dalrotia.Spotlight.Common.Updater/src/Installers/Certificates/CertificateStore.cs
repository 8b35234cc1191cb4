/*
 * Wraps an X509Store for one location and store name: Open must run before Find or Add, and
 * Dispose closes the store. Find matches on thumbprint with validOnly set, so only certificates
 * that pass chain validation come back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Dalrotia.Spotlight.Common.Updater.Installers.Certificates;

internal sealed class CertificateStore : ICertificateStore
{
    private readonly X509Store _x509Store;

    public CertificateStore(StoreLocation storeLocation, StoreName storeName)
    {
        _x509Store = new X509Store(storeName, storeLocation);
    }

    public void Open(OpenFlags openFlags)
    {
        _x509Store.Open(openFlags);
    }

    public IEnumerable<X509Certificate2> Find(X509Certificate2 certificate)
    {
        return _x509Store.Certificates
            .Find(X509FindType.FindByThumbprint, certificate.Thumbprint, true)
            .Cast<X509Certificate2>();
    }

    public void Add(X509Certificate2 certificate)
    {
        _x509Store.Add(certificate);
    }

    public void Dispose()
    {
        _x509Store.Close();
    }
}
