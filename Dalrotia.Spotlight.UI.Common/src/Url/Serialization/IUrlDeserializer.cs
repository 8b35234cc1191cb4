/*
 * Turns a serialized URL string into a Uri, as a Maybe.
 */
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Common.Url.Serialization;

public interface IUrlDeserializer
{
    Maybe<Uri> Deserialize(string serializedUrl);
}
