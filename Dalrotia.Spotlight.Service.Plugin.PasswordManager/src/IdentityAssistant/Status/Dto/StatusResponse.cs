namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant.Status.Dto
{
    /// <summary>
    /// The reply of the identity status backend.
    /// </summary>
    internal class StatusResponse
    {
        public Products Products { get; set; }
    }

    /// <summary>
    /// A product the user does not have is missing from the reply.
    /// </summary>
    internal class Products
    {
        public Product? IdentityAssist { get; set; }

        public Product? DwmLite { get; set; }
    }

    internal struct Product
    {
        public string SubscriptionStatus { get; set; }

        public string TileAction { get; set; }

        public Dashboard Dashboard { get; set; }
    }

    internal class Dashboard
    {
        public string Path { get; set; }
    }
}
