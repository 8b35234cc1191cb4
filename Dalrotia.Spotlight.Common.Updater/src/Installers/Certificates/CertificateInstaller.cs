/*
 * Makes sure a certificate is present in a local-machine certificate store, adding it only when a
 * thumbprint search finds no match. A per-instance list remembers every certificate already
 * handled, whether it was added or found, so later calls for it return before any store is opened.
 * That list is matched on thumbprint alone, so within one instance a certificate handled for one
 * store name is also skipped when it is later requested for a different store name.
 */
using DryIocAttributes;
using Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Common.Updater.Installers.Certificates;

[ExportEx(typeof(ICertificateInstaller))]
internal sealed class CertificateInstaller : ICertificateInstaller
{
    private readonly ILogger _logger = LoggerFactory.GetLogger<CertificateInstaller>(Component.Spotlight);
    private readonly ICertificateStoreFactory _certificateStoreFactory;
    private readonly List<X509Certificate2> _installedCertificates = new();

    public CertificateInstaller(ICertificateStoreFactory certificateStoreFactory)
    {
        _certificateStoreFactory = certificateStoreFactory;
    }

    public void EnsureInstalled(X509Certificate2 certificate, StoreName storeName)
    {
        if (_installedCertificates.Any(installedCertificate => installedCertificate.Thumbprint == certificate.Thumbprint))
        {
            return;
        }

        // The factory hands back a store already opened read-write, and the using declaration
        // closes it when the method ends.
        using var store = _certificateStoreFactory.Create(StoreLocation.LocalMachine, storeName);

        if (!store.Find(certificate).Any())
        {
            _logger.Information("Installing certificate {Subject} to {StoreName}...", certificate.TryGetSubject() ?? "?", storeName);
            store.Add(certificate);
        }

        _installedCertificates.Add(certificate);
    }
}
