/*
 * Asynchronously resolves a backend path into a Uri through the given deserializer, returned as a
 * Maybe.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.UI.Common.Url.Serialization;

namespace Dalrotia.Spotlight.UI.Common.Url;

public interface IBackendUrlService
{
    Task<Maybe<Uri>> GetUriAsync(string path, IUrlDeserializer deserializer);
}
