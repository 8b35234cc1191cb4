/*
 * HTTP abstraction that saves a resource to a local file, or posts a JSON body and returns a typed
 * response.
 */
using System;

namespace Dalrotia.Spotlight.Common.Updater.Network;

public interface IHttpClient
{
    void DownloadFile(Uri address, string fileName);
    TResponseBody PostAsJson<TRequestBody, TResponseBody>(Uri address, TRequestBody requestBody)
        where TRequestBody : class
        where TResponseBody : class;
}
