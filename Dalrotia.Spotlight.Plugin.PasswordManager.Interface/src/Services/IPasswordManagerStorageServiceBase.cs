/*
 * Defines the password manager's storage operations; each takes args derived from PwmStorageArgs,
 * so every call carries the caller's Windows SID, and results come back as DefaultResponse types.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services {
    public interface IPasswordManagerStorageServiceBase {
        PwmStorageGetResponse Get(PwmStorageGetArgs args);
        PwmStorageKeysResponse GetKeys(PwmStorageArgs args);
        DefaultResponse Set(PwmStorageSetArgs args);
        DefaultResponse Remove(PwmStorageRemoveArgs args);
        DefaultResponse Clear(PwmStorageArgs args);
    }
}
