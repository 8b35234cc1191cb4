/*
 * Plain shape of an OAuth error body with the same three wire fields as the error type, all
 * settable.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Error = Dalrotia.Acp.Messages.JsonApi.Error;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data
{
    internal class OAuthErrorResponse
    {
        [DataMember(Name = "error")]
        public string Error { get; set; }

        [DataMember(Name = "error_description")]
        public string ErrorDescription { get; set; }

        [DataMember(Name = "errors")]
        public List<Error> Errors { get; set; }
    }
}
