/*
 * Supplies Newtonsoft.Json with a JsonObjectWrapperConverter through a provider class that is
 * registered with the DryIoc container.
 */
#region Using Directives

using Dalrotia.Spotlight.Common.Utils.Serialization;

using DryIocAttributes;

using Newtonsoft.Json;

#endregion Using Directives

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi
{
   /// <summary>
   /// Exported only under IJsonConverterProvider, and the class holds no state of its own.
   /// </summary>
   [ExportEx(typeof(IJsonConverterProvider))]
   internal sealed class JsonObjectWrapperConverterProvider : IJsonConverterProvider
   {
      /// <summary>
      /// Returns a new converter instance on each access.
      /// </summary>
      public Newtonsoft.Json.JsonConverter Converter => new JsonObjectWrapperConverter();
   }
}
