/*
 * Sets a product's notification level during product enrichment: Enrich reads the main licence on
 * every call and writes either the stored notification setting or Disabled into the product as an
 * int.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    using System.Diagnostics.CodeAnalysis;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Common.Interface.Connect;
    using Dalrotia.Spotlight.Common.Utils.Notifications;
    using Dalrotia.Spotlight.Service.Licensing;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface.Services.MessageHandlers;

    using Product = Dalrotia.Oxygen.Ncp.Commands.Product;

    using DryIocAttributes;

    /// <summary>
    /// Sets the product's notification level according to the main licence.
    /// </summary>
    [UsedImplicitly]
    [ExportEx(typeof(IProductEnricher))]
    internal class NotificationLevelEnricher : IProductEnricher
    {
        private readonly INotificationsSettings _notificationsSettings;
        private readonly ILicenseProvider _licenseProvider;

        public NotificationLevelEnricher(INotificationsSettings notificationsSettings, ILicenseProvider licenseProvider)
        {
            this._notificationsSettings = notificationsSettings;
            this._licenseProvider = licenseProvider;
        }

        /// <summary>
        /// Changes the given product in place and returns nothing; a null product throws only at
        /// the assignment, after the licence has been read.
        /// </summary>
        public void Enrich(Product product)
        {
            // Nothing is cached, so a licence change shows on the next enrichment.
            var license = this._licenseProvider.GetMainLicense();

            // Pro and fallback-free licences keep the user's notification setting. Every other
            // licence, including free, forces Disabled.
            var isPro = license.IsPro() || license.IsFallbackFree();
            // Both branches cast the enum to int, so the product carries the enum's numeric value.
            product.NotificationLevel = isPro
                                            ? (int)this._notificationsSettings.NotificationLevel
                                            : (int)NotificationLevel.Disabled;
        }
    }
}
