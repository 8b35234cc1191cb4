/*
 * An error reply from the token endpoint, serialized under OAuth field names, that classifies
 * itself. A code in a fixed list counts as a custom login token failure. Any code except
 * internal_server_error counts as an invalid token. ToString joins the code, the description and
 * each nested error into one line.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Extensions;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Error = Dalrotia.Acp.Messages.JsonApi.Error;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data
{
    [DataContract]
    public class OAuthError : RestError
    {
        private readonly string[] _customLoginTokenErrors =
        {
            "invalid_custom_kit_token",
            "missing_custom_kit_token",
            "expired_custom_kit_token",
            "custom_kit_token_no_user",
            "custom_kit_token_anonymous_user",
            "custom_kit_token_invalid_app"
        };

        public OAuthError(string error, string errorDescription = null, List<Error> errors = null) : base(error)
        {
            ErrorDescription = errorDescription;
            Errors = errors;
        }

        [DataMember(Name = "error")]
        public override string Error => base.Error;

        [DataMember(Name = "error_description")]
        public string ErrorDescription { get; }

        [DataMember(Name = "errors")]
        public List<Error> Errors { get; set; }

        public bool IsCustomLoginTokenInvalid
        {
            // The code is lowered before lookup, so "EXPIRED_CUSTOM_KIT_TOKEN" also matches.
            get { return Array.IndexOf(_customLoginTokenErrors, Error.ToLowerInvariant()) >= 0; }
        }

        public bool IsTokenInvalid
        {
            // Unlike the list check, this comparison is case-sensitive, so "INTERNAL_SERVER_ERROR"
            // still counts as an invalid token.
            get { return !IsInternalServerError; }
        }

        private bool IsInternalServerError
        {
            get { return Error == "internal_server_error"; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder(Error);
            if (!string.IsNullOrEmpty(ErrorDescription))
            {
                sb.Append(" " + ErrorDescription);
            }
            // Null entries are skipped. For example, code "invalid_grant", description "expired"
            // and one nested error give "invalid_grant expired; " followed by that error's
            // formatted text.
            Errors?.NonNull().ForEach(err => sb.Append("; " + err.ToFormattedString()));
            return sb.ToString();
        }
    }
}
