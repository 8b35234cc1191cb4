/*
 * Pairs the Account result shape (registration flag, email and id) with AccountMessage, a request
 * with no fields of its own beyond the fixed Id its constructor stamps.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class Account
    {
        public bool Registered { get; set; }
        public string Email { get; set; }
        public string Id { get; set; }
    }

    [Serializable]
    public class AccountMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{FFFC5412-AB0A-4A1A-A5DC-4F968498A38C}");
        public static Type ReturnType => typeof(Account);

        public AccountMessage()
        {
            Id = MessageId;
        }
    }
}
