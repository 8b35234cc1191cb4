/*
 * Builds a certificate store and opens it read-write before returning it; OpenExistingOnly makes
 * Open throw rather than create a store that does not exist yet.
 */
using DryIocAttributes;
using System.Security.Cryptography.X509Certificates;

namespace Dalrotia.Spotlight.Common.Updater.Installers.Certificates;

[ExportEx(typeof(ICertificateStoreFactory))]
internal sealed class CertificateStoreFactory : ICertificateStoreFactory
{
    public ICertificateStore Create(StoreLocation storeLocation, StoreName storeName)
    {
        var certificateStore = new CertificateStore(storeLocation, storeName);
        certificateStore.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
        return certificateStore;
    }
}
