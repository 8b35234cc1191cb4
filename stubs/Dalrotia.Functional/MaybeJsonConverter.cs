// Replaces the JSON form of Maybe<T> in the maker's Dalrotia.Functional library: the responses sent
// over the service pipe (Newtonsoft.Json) carry Maybe properties.
using System;
using Newtonsoft.Json;

namespace Dalrotia.Functional
{
    /// <summary>Lets the converter read a Maybe of any T.</summary>
    internal interface IMaybe
    {
        bool HasValue { get; }

        object Value { get; }

        Type ValueType { get; }
    }

    /// <summary>Writes a Maybe as its value, or null for none; reads it back the same way.</summary>
    internal sealed class MaybeJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(Maybe<>);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var maybe = (IMaybe)value;
            if (maybe.HasValue)
            {
                serializer.Serialize(writer, maybe.Value, maybe.ValueType);
            }
            else
            {
                writer.WriteNull();
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return Activator.CreateInstance(objectType);
            }

            var value = serializer.Deserialize(reader, objectType.GetGenericArguments()[0]);
            return objectType.GetMethod(nameof(Maybe<object>.Some)).Invoke(null, new[] { value });
        }
    }
}
