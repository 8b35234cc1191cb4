/*
 * Same shape as the other OAuthException subclasses: every constructor passes through to the base,
 * and the type alone separates a refresh-token failure from other OAuth errors when caught.
 */
using System;
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Exceptions
{
    [Serializable]
    public class InvalidRefreshTokenException : OAuthException
    {
        public InvalidRefreshTokenException()
        {
        }

        public InvalidRefreshTokenException(string message)
            : base(message)
        {
        }

        public InvalidRefreshTokenException(RestError error)
            : base(error)
        {
        }

        protected InvalidRefreshTokenException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
