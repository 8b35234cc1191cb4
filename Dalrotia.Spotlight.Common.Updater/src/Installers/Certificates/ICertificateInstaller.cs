/*
 * Contract for making sure a certificate is present in a named store.
 */
using System.Security.Cryptography.X509Certificates;

namespace Dalrotia.Spotlight.Common.Updater.Installers.Certificates;

public interface ICertificateInstaller
{
    void EnsureInstalled(X509Certificate2 certificate, StoreName storeName);
}
