namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant.Status
{
    /// <summary>
    /// The subscription state the status backend reports for a product, parsed from its name.
    /// </summary>
    public enum SubscriptionStatus
    {
        None,
        Active,
        Inactive
    }
}
