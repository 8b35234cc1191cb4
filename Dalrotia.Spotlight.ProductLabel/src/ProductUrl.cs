/*
 * Supplies addresses for the support, help, legal and customer service pages. Most are composite
 * format strings with a {0} placeholder that the caller fills, while one method builds a complete
 * Uri from a culture.
 */
using System;
using System.Globalization;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.ProductLabel.Dalrotia
{
    [ExportEx(typeof(IProductUrl))]
    public class ProductUrl: IProductUrl
    {
        /// <summary>
        /// The {0} placeholder is left unfilled here, so a consumer must format each of these
        /// strings before using it as an address.
        /// </summary>
        public string Support => "https://www.vendor.example/{0}/support-phonesupport-for-consumer";
        public string Help => "https://support.vendor.example/hc/{0}/categories/360000158358-Dalrotia-Security";
        public string Eula => "https://www.vendor.example/{0}/end-user-license-agreement-terms-of-use/";
        public string Privacy => "https://www.vendor.example/{0}/general-privacy";
        public string Terms => "https://www.vendor.example/{0}/standard-terms-conditions-business";
        public string CancellationAndRefund => "https://www.vendor.example/{0}/cancellation-and-refund-policy";
        public string CustomerService => "https://support.vendor.example/hc/{0}";

        /// <summary>
        /// Inserts the culture's two-letter ISO language code in lower case; for example, a de-DE
        /// culture gives de. A null culture throws a NullReferenceException.
        /// </summary>
        public Uri GetVpnEmbargoIndiaInfoUri(CultureInfo culture) => new Uri("https://support.vendor.example/hc/" + culture.TwoLetterISOLanguageName.ToLowerInvariant() +
                                                                             "/articles/7056061662609-Dalrotia-VPN-server-access-blocked-in-India");
    }
}
