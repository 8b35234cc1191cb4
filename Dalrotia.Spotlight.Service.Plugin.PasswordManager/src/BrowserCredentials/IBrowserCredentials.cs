using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.BrowserCredentials
{
    /// <summary>
    /// The passwords the active user has saved in the browser.
    /// </summary>
    public interface IBrowserCredentials
    {
        IReadOnlyCollection<BrowserCredential> ReadPasswords();
    }
}
