/*
 * Carries the current Windows account's security identifier into every password manager storage
 * request.
 */
using System;
using System.Security.Principal;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Arguments {
    [Serializable]
    public class PwmStorageArgs : DefaultArgs {
        public PwmStorageArgs() {
            // Stays null if the current identity reports no user SID.
            WindowsUserSid = WindowsIdentity.GetCurrent().User?.ToString();
        }

        public string WindowsUserSid { get; set; }
    }
}
