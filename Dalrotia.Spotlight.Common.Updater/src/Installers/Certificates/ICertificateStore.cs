/*
 * Disposable certificate store abstraction that offers a lookup by certificate and an add.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Dalrotia.Spotlight.Common.Updater.Installers.Certificates;

public interface ICertificateStore : IDisposable
{
    IEnumerable<X509Certificate2> Find(X509Certificate2 certificate);
    void Add(X509Certificate2 certificate);
}
