namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.BrowserCredentials
{
    /// <summary>
    /// One saved login: the site and the user name, never the password itself.
    /// </summary>
    public class BrowserCredential
    {
        public string Origin { get; set; }

        public string UserName { get; set; }
    }
}
