/*
 * Describes the identity-assistant product status by edition, subscription status, tile action and
 * dashboard path. The string constructor parses the two status values case-insensitively and maps
 * anything it cannot parse to None. The parameterless constructor gives Full edition with no
 * subscription, no action and an empty path. ToString renders that default as "Full=None(None)".
 */
using System;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant.Status
{
    internal class IdentityAssistantProduct : IIdentityAssistantProduct
    {
        public IdentityAssistantProduct(ProductEdition edition, SubscriptionStatus subscription, TileAction tileAction, string dashboardPath)
        {
            Edition = edition;
            Subscription = subscription;
            TileAction = tileAction;
            DashboardPath = dashboardPath;
        }

        /// <summary>
        /// Enum.TryParse also accepts numeric text, so "7" parses even when no member has that
        /// value, while null or empty text gives None.
        /// </summary>
        public IdentityAssistantProduct(ProductEdition edition, string subscription, string tileAction, string dashboardPath) : this(
            edition,
            ParseSubscriptionStatus(subscription),
            ParseTileAction(tileAction),
            dashboardPath)

        {

        }

        public IdentityAssistantProduct() : this(ProductEdition.Full, SubscriptionStatus.None, TileAction.None, string.Empty)
        {
        }

        public ProductEdition Edition { get; set; }
        public SubscriptionStatus Subscription { get; set; }
        public TileAction TileAction { get; set; }
        public string DashboardPath { get; set; }

        public override string ToString()
        {
            // Edition, then subscription, then tile action in parentheses.
            return $"{Edition}={Subscription}({TileAction})";
        }

        private static SubscriptionStatus ParseSubscriptionStatus(string value)
        {
            if (!Enum.TryParse(value, true, out SubscriptionStatus result))
            {
                return SubscriptionStatus.None;
            }

            return result;
        }

        private static TileAction ParseTileAction(string value)
        {
            if (!Enum.TryParse(value, true, out TileAction result))
            {
                return TileAction.None;
            }

            return result;
        }
    }
}
