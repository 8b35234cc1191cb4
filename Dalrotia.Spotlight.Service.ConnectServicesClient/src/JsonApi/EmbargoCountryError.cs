/*
 * JSON:API error type that adds nothing to JsonApiError, so callers can tell this case apart by
 * its type.
 */
#region Using Directives

using Dalrotia.Acp.Messages.JsonApi;

using System.Collections.Generic;

#endregion Using Directives

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi
{
   public class EmbargoCountryError : JsonApiError
   {
      public EmbargoCountryError(IEnumerable<Error> errors = null)
         : base(errors)
      {
      }
   }
}
