/*
 * Names the product property list call, the property type strings a request can group properties
 * by, and two sentinel strings for a property that cannot be given. The JSON body carries a list
 * of ProductProperty items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

// ReSharper disable InconsistentNaming

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Product
{
    public class GetProductPropertyListInput
    {
        public static readonly string ApiName = "getProductPropertyList";

        /// <summary>
        /// Spellings differ in case style, for example "License" against "entitlement_legacy", and
        /// nothing here normalizes case, so keep each exactly as written.
        /// </summary>
        public static readonly string PropertyTypeLicense = "License";
        public static readonly string PropertyTypeEntitlement = "entitlement_legacy";
        public static readonly string PropertyTypeAccount = "Account";
        public static readonly string PropertyTypeProduct = "Product";
        public static readonly string PropertyTypeProductLegacy = "product_legacy";
        public static readonly string PropertyTypeOs = "Os";
        public static readonly string PropertyTypeSmartScan = "SmartScanStats";
        public static readonly string PropertyTypeVpn = "Vpn";
        public static readonly string PropertyTypeNetwork = "Network";

        public static readonly string PropertyNotSupported = "NOT_SUPPORTED";
        public static readonly string PropertyNotAvailable = "NOT_AVAILABLE";

        [JsonProperty("productPropertyList")]
        public List<ProductProperty> ProductPropertyList { get; set; }
    }
}
