/*
 * Creates a certificate store for a given location and store name.
 */
using System.Security.Cryptography.X509Certificates;

namespace Dalrotia.Spotlight.Common.Updater.Installers.Certificates;

public interface ICertificateStoreFactory
{
    ICertificateStore Create(StoreLocation storeLocation, StoreName storeName);
}
