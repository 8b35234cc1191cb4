/*
 * Serializes objects to JSON strings and deserializes strings to a requested type.
 */
namespace Dalrotia.Spotlight.Common.Utils.Serialization
{
    public interface IJsonConverter
    {
        string SerializeObject<T>(T data);

        T Deserialize<T>(string rawJsonString);
    }
}
