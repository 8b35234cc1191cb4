/*
 * Newtonsoft converter that hands JsonObjectWrapper serialization and deserialization to the
 * wrapper's own JSON string methods.
 */
#region Using Directives

using Dalrotia.Acp.Common;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;

#endregion Using Directives

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi
{
   internal sealed class JsonObjectWrapperConverter : JsonConverter<JsonObjectWrapper>
   {
      public override void WriteJson(JsonWriter writer, JsonObjectWrapper value, JsonSerializer serializer)
      {
         // Written raw, so the wrapper's JSON text is inserted as-is instead of being written as a
         // quoted string.
         writer.WriteRawValue(JsonObjectWrapper.SerializeToJson(value));
      }

      public override JsonObjectWrapper ReadJson(
         JsonReader reader, Type objectType, JsonObjectWrapper existingValue, bool hasExistingValue,
         JsonSerializer serializer)
      {
         // JObject.Load needs the reader to be positioned at a JSON object; that object's text is
         // then parsed by the wrapper.
         return JsonObjectWrapper.DeserializeFromJson(JObject.Load(reader).ToString());
      }
   }
}
