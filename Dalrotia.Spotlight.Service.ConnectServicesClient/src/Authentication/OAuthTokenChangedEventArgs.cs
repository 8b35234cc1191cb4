/*
 * Carries the new OAuth token with a token-change event; the token is fixed at construction.
 */
using System;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    public class OAuthTokenChangedEventArgs : EventArgs
    {
        public OAuthTokenChangedEventArgs(OAuthToken token)
        {
            Token = token;
        }

        public OAuthToken Token { get; }
    }
}
