/*
 * Pairs ProductMessage, a request with no fields, with Product, a snapshot of product name,
 * version, culture, install date, theme, feature flags and notification level; the constructor
 * fixes the request's Id.
 */
using System;
using System.Globalization;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class Product
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public CultureInfo Culture { get; set; }
        public string EndpointId { get; set; }

        public string LanguageCode { get; set; }
        /// <summary>
        /// This and DaysSinceInstalled are set independently; this class does not derive one from
        /// the other, so whoever fills Product must keep them in step.
        /// </summary>
        public DateTime DateInstalledUtc { get; set; }

        /// <summary>
        /// Value of DateInstalledUtc in number of days.
        ///
        /// This property could be used for queries inside Mts.
        /// </summary>
        public long DaysSinceInstalled { get; set; }

        public string Theme { get; set; }

        public bool IsIdentityAssistAvailable { get; set; }

        public bool IsSecureBrowserInstalled { get; set; }

        public int NotificationLevel { get; set; }
    }

    [Serializable]
    public class ProductMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{3EBB4699-6040-4D38-AE92-EDD3FA5846F3}");
        public static Type ReturnType => typeof(Product);

        public ProductMessage()
        {
            Id = MessageId;
        }
    }
}
