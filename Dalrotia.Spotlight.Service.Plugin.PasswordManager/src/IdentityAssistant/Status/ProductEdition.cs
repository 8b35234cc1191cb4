namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant.Status
{
    public enum ProductEdition
    {
        Full,
        Premium,
        Lite
    }
}
