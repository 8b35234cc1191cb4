/*
 * Answers an account query from the profile provider, reporting the user's mail address and
 * whether the user is registered. CanHandle matches on the message id only. The non-generic Handle
 * forwards to the typed one, which never reads the incoming message and always reports success.
 */
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Service.Licensing.Profile;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class AccountMessageHandler : IMessageHandler<Account>
    {
        private readonly IProfileProvider _profileProvider;

        public AccountMessageHandler(IProfileProvider profileProvider)
        {
            _profileProvider = profileProvider;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == AccountMessage.MessageId;
        }

        MessageBase IMessageHandler.Handle(MessageBase message)
        {
            return Handle(message);
        }

        public MessageBase<Account> Handle(MessageBase message)
        {
            // When the provider has no mail address, the empty string is used, and the same value
            // fills both Email and Id, so the two fields are always equal.
            var email = _profileProvider.GetMailAddress().ValueOr(string.Empty);
            // An unknown registration state falls back to the type's default, which for a flag is
            // false.
            var isUserRegistered = _profileProvider.IsUserRegistered().ValueOrDefault();

            var account = new Account
            {
                Email = email,
                Id = email,
                Registered = isUserRegistered
            };

            return new MessageBase<Account>
            {
                Result = true,
                Payload = account
            };
        }
    }
}
