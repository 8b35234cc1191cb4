/*
 * Exception for JSON:API failures whose message can embed a RestError's text.
 */
using System;
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi
{
   [Serializable]
   public class JsonApiException : Exception
   {
      public JsonApiException()
      { }


      public JsonApiException(string message)
         : base(message)
      { }


      public JsonApiException(RestError error)
         : base(error?.ToString())
      { }


      /// <summary>
      /// Trailing dots and colons are trimmed before the error is appended, e.g. "Login failed."
      /// with error E becomes "Login failed : E"; with a null error the trimmed message stands
      /// alone.
      /// </summary>
      public JsonApiException(string message, RestError error)
         : base(message?.TrimEnd('.', ':') + (error == null ? string.Empty : $" : {error}"))
      { }


      protected JsonApiException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      { }
   }
}
