/*
 * A request with no fields, paired through ReturnType with GetAuthTokenResponse, whose single
 * Token string holds the result; the constructor stamps the fixed MessageId.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class GetAuthTokenCommand : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{5420BCBB-6680-441F-893C-27DBB8E76E94}");

        public static Type ReturnType => typeof(GetAuthTokenResponse);

        public GetAuthTokenCommand()
        {
            Id = MessageId;
        }
    }

    [Serializable]
    public class GetAuthTokenResponse
    {
        public string Token { get; set; }
    }
}
