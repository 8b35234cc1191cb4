/*
 * Pairs a token with an expiry moment. Validity and refreshability only check that the access or
 * refresh token text is present, not the date.
 */
using System;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data
{
    /// <summary>
    ///     OAuth token wrapper with expiration date.
    /// </summary>
    internal class OAuthTokenContainer
    {
        public OAuthTokenContainer(OAuthToken token, DateTime expirationDate) 
        {
            Token = token;
            ExpirationDate = expirationDate;
        }       
        
        public OAuthToken Token { get; }

        public DateTime ExpirationDate { get; }

        /// <summary>
        /// Keeps the token but sets DateTime.MinValue, so it compares earlier than any other date.
        /// </summary>
        public OAuthTokenContainer AsExpired() => new OAuthTokenContainer(Token, DateTime.MinValue);

        public bool IsValid() => !string.IsNullOrEmpty(Token?.AccessToken);

        public bool CanBeRefreshed() => !string.IsNullOrEmpty(Token?.RefreshToken);
    }
}
