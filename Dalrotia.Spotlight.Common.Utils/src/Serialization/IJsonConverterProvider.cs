/*
 * Exposes a single Newtonsoft.Json converter instance.
 */
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Common.Utils.Serialization
{
    public interface IJsonConverterProvider
    {
        Newtonsoft.Json.JsonConverter Converter { get; }
    }
}
