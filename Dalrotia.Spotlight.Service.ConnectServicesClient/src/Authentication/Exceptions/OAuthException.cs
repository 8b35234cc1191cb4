/*
 * Common base for the OAuth errors and itself a JsonApiException, so a catch of either type also
 * receives these subclasses. Constructors take nothing, a message or a RestError, and the
 * protected one rebuilds the exception during deserialization.
 */
using System;
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Exceptions
{
    [Serializable]
    public class OAuthException : JsonApiException
    {
        public OAuthException()
        {
        }

        public OAuthException(string message)
            : base(message)
        {
        }

        public OAuthException(RestError error)
            : base(error)
        {
        }

        protected OAuthException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
