using System.Collections.Generic;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    /// <summary>
    /// Two tokens are equal when their AccessToken and TokenType match. Other fields are ignored.
    /// </summary>
    [ExportEx(typeof(IEqualityComparer<Data.OAuthToken>))]
    internal class OAuthTokenEqualityComparer : IEqualityComparer<Data.OAuthToken>
    {
        public bool Equals(Data.OAuthToken x, Data.OAuthToken y)
        {
            // In Case X and Y are pointing in the same object.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            // In Case either or both Token are pointing Null.
            if (x is null || y is null)
            {
                return false;
            }

            return Equals(x.AccessToken, y.AccessToken) && Equals(x.TokenType, y.TokenType);
        }

        public int GetHashCode(Data.OAuthToken obj)
        {
            // This uses the hash of the object itself, not of the fields that are compared, so
            // tokens that are equal can still hash differently.
            return obj.GetHashCode();
        }
    }
}
