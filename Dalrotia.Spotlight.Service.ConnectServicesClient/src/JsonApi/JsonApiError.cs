/*
 * REST error carrying a JSON:API error list; the Error text is derived from that list through
 * GetErrorMessage.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Extensions;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi
{
   public class JsonApiError : RestError, IErrorContainer
   {
      public IReadOnlyCollection<Error> Errors { get; }
      public override string Error => this.GetErrorMessage();


      public JsonApiError(IEnumerable<Error> errors = null)
      {
         // ToArray copies the input, so later changes to the source sequence do not show here;
         // null gives an empty collection.
         Errors = new ReadOnlyCollection<Error>((errors?.ToArray()) ?? new Error[0]);
      }
   }
}
