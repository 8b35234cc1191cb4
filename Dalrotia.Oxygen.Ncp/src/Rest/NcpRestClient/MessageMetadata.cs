/*
 * Two holders that each flatten a set of optional string fields into one colon-separated string of
 * key=value pairs. MessageMetadata builds its MetaData string from sixteen fields and
 * MessageProductData builds its ProductData string from seven. Each getter checks its fields in a
 * fixed order, skips any that are null or empty, and joins the rest with ':'. The strings are
 * recomputed on every read and nothing is cached. NcpRestClient reads ProductData when it builds
 * the 'f' query parameter of a manifest request.
 */
using System.Collections.Generic;

namespace Dalrotia.Oxygen.Ncp.Rest.NcpRestClient
{
    /// <summary>
    /// The trailing comment on each property gives the key under which that property is written
    /// into MetaData.
    /// </summary>
    public class MessageMetadata
    {
        public string MtsID { get; set; } // mtsid

        public string ProductSerialNumber { get; set; } // _psn

        public string SubscriptionSKU { get; set; } // _sku

        public string State { get; set; } // s

        public string CampaignID { get; set; } //  _cid

        public string ApplicationID { get; set; } // application_id

        public string MachineID { get; set; } // mid

        public string ProductSpecific { get; set; } // psf

        public string CampaignMode { get; set; } // _cm

        public string Source { get; set; } // _src

        public string Owner { get; set; } // _o

        public string RunNumber{ get; set; }  // _rn

        public string UniqueConstraint { get; set; } // uc

        public string PrivateMessage { get; set; } // prv

        public string Variant { get; set; } // _mv

        public string Version { get; set; } // _v

        /// <summary>
        /// Builds the string fresh on each read. Example: MtsID 'a1', State 'x' and Version '2'
        /// with everything else unset gives 'mtsid=a1:s=x:_v=2'. With every field unset it returns
        /// an empty string. Values are inserted as given, so a value that contains ':' or '='
        /// appears in the output unchanged.
        /// </summary>
        public string MetaData
        {
            get
            {
                var list = new List<string>();
                // The order of these checks fixes the order of the pairs in the output, so
                // reordering them changes the resulting string even when the values are the same.
                if (!string.IsNullOrEmpty(MtsID))
                {
                    list.Add($"mtsid={MtsID}");
                }
                if (!string.IsNullOrEmpty(ProductSerialNumber))
                {
                    list.Add($"_psn={ProductSerialNumber}");
                }
                if (!string.IsNullOrEmpty(SubscriptionSKU))
                {
                    list.Add($"_sku={SubscriptionSKU}");
                }
                if (!string.IsNullOrEmpty(State))
                {
                    list.Add($"s={State}");
                }
                if (!string.IsNullOrEmpty(CampaignID))
                {
                    list.Add($"_cid={CampaignID}");
                }
                if (!string.IsNullOrEmpty(ApplicationID))
                {
                    list.Add($"application_id={ApplicationID}");
                }
                if (!string.IsNullOrEmpty(MachineID))
                {
                    list.Add($"mid={MachineID}");
                }
                if (!string.IsNullOrEmpty(ProductSpecific))
                {
                    list.Add($"psf={ProductSpecific}");
                }
                if (!string.IsNullOrEmpty(CampaignMode))
                {
                    list.Add($"_cm={CampaignMode}");
                }
                if (!string.IsNullOrEmpty(Source))
                {
                    list.Add($"_src={Source}");
                }
                if (!string.IsNullOrEmpty(Owner))
                {
                    list.Add($"_o={Owner}");
                }
                if (!string.IsNullOrEmpty(RunNumber))
                {
                    list.Add($"_rn={RunNumber}");
                }
                if (!string.IsNullOrEmpty(UniqueConstraint))
                {
                    list.Add($"uc={UniqueConstraint}");
                }
                if (!string.IsNullOrEmpty(PrivateMessage))
                {
                    list.Add($"prv={PrivateMessage}");
                }
                if (!string.IsNullOrEmpty(Variant))
                {
                    list.Add($"_mv={Variant}");
                }
                if (!string.IsNullOrEmpty(Version))
                {
                    list.Add($"_v={Version}");
                }
                // Join places ':' only between pairs, so the result has no leading or trailing
                // separator and a single set field yields just that one pair.
                return string.Join(":", list.ToArray());
            }
        }
    }

    /// <summary>
    /// Uses the same flattening as MessageMetadata but with its own keys; for example, the serial
    /// number is written here as psn, whereas MetaData writes it as _psn.
    /// </summary>
    public class MessageProductData
    {
        public string ProductSerialNumber { get; set; } // psn

        public string SubscriptionProductLine { get; set; } // pl

        public string ProductMajorVersion { get; set; } // pmv

        public string MachineID { get; set; } // mid

        public string SersID { get; set; } // sersid

        public string FeatureSetID { get; set; } // fsid

        public string ProductID { get; set; } // pid

        /// <summary>
        /// Example: ProductSerialNumber 'P1' and ProductID '9' with everything else unset give
        /// 'psn=P1:pid=9'. When no field is set the result is an empty string.
        /// </summary>
        public string ProductData
        {
            get
            {
                var list = new List<string>();
                if (!string.IsNullOrEmpty(ProductSerialNumber))
                {
                    list.Add($"psn={ProductSerialNumber}");
                }
                if (!string.IsNullOrEmpty(SubscriptionProductLine))
                {
                    list.Add($"pl={SubscriptionProductLine}");
                }
                if (!string.IsNullOrEmpty(ProductMajorVersion))
                {
                    list.Add($"pmv={ProductMajorVersion}");
                }
                if (!string.IsNullOrEmpty(MachineID))
                {
                    list.Add($"mid={MachineID}");
                }
                if (!string.IsNullOrEmpty(SersID))
                {
                    list.Add($"sersid={SersID}");
                }
                if (!string.IsNullOrEmpty(FeatureSetID))
                {
                    list.Add($"fsid={FeatureSetID}");
                }
                if (!string.IsNullOrEmpty(ProductID))
                {
                    list.Add($"pid={ProductID}");
                }
                return string.Join(":", list.ToArray());
            }
        }
    }
}
