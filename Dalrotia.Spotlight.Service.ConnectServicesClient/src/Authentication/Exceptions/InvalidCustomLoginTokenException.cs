/*
 * Exception type that adds no state of its own: each constructor forwards its message, RestError
 * or serialization data to OAuthException, so a handler can catch this case by type and still keep
 * the base error details.
 */
using System;
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Exceptions
{
    [Serializable]
    public class InvalidCustomLoginTokenException : OAuthException
    {
        public InvalidCustomLoginTokenException()
        {
        }

        public InvalidCustomLoginTokenException(string message)
            : base(message)
        {
        }

        public InvalidCustomLoginTokenException(RestError error)
            : base(error)
        {
        }

        protected InvalidCustomLoginTokenException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
