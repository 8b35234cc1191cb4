/*
 * Answers a GetAuthToken command with the access token held in the Oxygen configuration, reading
 * that configuration again on each request rather than caching the token in the handler.
 */
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.Ncp.Commands;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    [ExportEx(typeof(IMessageHandler), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class TokenMessageHandler : IMessageHandler<GetAuthTokenResponse>
    {
        private readonly IOxygenConfiguration _oxygenConfig;

        public TokenMessageHandler(IOxygenConfiguration config)
        {
            _oxygenConfig = config;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == GetAuthTokenCommand.MessageId;
        }

        public MessageBase<GetAuthTokenResponse> Handle(MessageBase message)
        {
            // A null token and an empty token both give Result false with no payload, so callers
            // tell "no token" apart by Result rather than by an empty Token string.
            if (!string.IsNullOrEmpty(_oxygenConfig.AccessToken))
            {
                return new MessageBase<GetAuthTokenResponse>
                {
                    Result = true,
                    Payload = new GetAuthTokenResponse
                    {
                        Token = _oxygenConfig.AccessToken
                    }
                };
            }

            return new MessageBase<GetAuthTokenResponse>
            {
                Result = false
            };
        }

        MessageBase IMessageHandler.Handle(MessageBase message)
        {
            return Handle(message);
        }
    }
}
