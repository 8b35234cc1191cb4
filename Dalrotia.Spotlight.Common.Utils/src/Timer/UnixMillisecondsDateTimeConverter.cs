/*
 * A Json.NET converter that writes DateTime and nullable DateTime values as integer milliseconds
 * since the Unix epoch and reads them back as UTC.
 */
using System;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Common.Utils.Timer
{
    public class UnixMillisecondsDateTimeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is DateTime)
            {
                var dateTime = (DateTime)value;
                // Local and Unspecified kinds both go through ToUniversalTime, which treats
                // Unspecified as local time.
                var dateTimeUtc = dateTime.Kind == DateTimeKind.Utc ? dateTime : dateTime.ToUniversalTime();
                writer.WriteValue(dateTimeUtc.ToUnixTimeMilliseconds());
            }
            else
            {
                writer.WriteNull();
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // A JSON null becomes null for DateTime?, but default(DateTime), which is
                // DateTime.MinValue, for a plain DateTime.
                return objectType == typeof(DateTime?) ? new DateTime?() : default(DateTime);
            }

            if (reader.TokenType == JsonToken.Integer)
            {
                // For example, 1500 gives one and a half seconds after the epoch, with Kind set to
                // Utc.
                return DateUtils.UnixEpochDateTimeUtc.AddMilliseconds(Convert.ToInt64(reader.Value));
            }

            throw new JsonSerializationException("Unexpected token type for DateTime conversion.");
        }
    }
}
